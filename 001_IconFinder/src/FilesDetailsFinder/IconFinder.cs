/*
 * Runs the whole job from the form's Load event, wired up by InitializeComponent. It logs the
 * start, reads the connection string, resolves the customer id from
 * ApplicationContexts.CustomerCode, and loads that customer's configured databases. It then calls
 * MigrateIconsToDB once per database config value and closes the form, which ends Application.Run.
 * Any exception is logged with its details and also closes the form.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using IconFinder.Common;
using IconFinder.BAL;
using IconFinder.DatabaseReader;

namespace FilesDetailsFinder
{
    public partial class IconFinder : Form
    {
        /// <summary>
        /// Icon Finder constructor
        /// </summary>
        public IconFinder()
        {
            InitializeComponent();
        }

        #region Event Handlers - Controls

        private void FilesDetailsFinder_Load(object sender, EventArgs e)
        {
            try
            {
                Console.WriteLine("Application Started");
                GlobalVariables.logManager.LogMessage("Application Started");
                var reader = new IconReader();
                var global = new CommonGlobalFunctions();
                // Called before the user lookup, which queries through
                // GlobalVariables.ConnectionString.
                global.ReadConnectionString();

                var userReader = new Users();
                string errorMessage = string.Empty;
                List<DatabaseObject> dbObjectList = null;
                // GetCustomerIdByCode returns 0 when no customer row matches, and that 0 is passed
                // on unchanged to LoadDatabases.
                long customerId = userReader.GetUserIdByCode(ApplicationContexts.CustomerCode);
                DBSettings.LoadDatabases(customerId, out dbObjectList, out errorMessage);
                // A loading error is only logged, and processing continues with the list that came
                // back.
                if (!string.IsNullOrEmpty(errorMessage))
                    GlobalVariables.logManager.LogMessage(errorMessage);
                GlobalVariables.logManager.LogMessage("Total Configured Databases: " + dbObjectList.Count());
                Console.WriteLine("Total Configured Databases: " + dbObjectList.Count());

                foreach (DatabaseObject dbItem in dbObjectList)
                {                    
                        reader.MigrateIconsToDB(dbItem.ConfigValue);
                        // ConfigValue needs at least two ';'-separated parts, so "S1;Db;..." logs
                        // "S1;Db- Processing". Fewer parts throw, jump to the catch and skip the
                        // remaining databases.
                        string serverInstance = dbItem.ConfigValue.Split(';')[0];
                        string databaseName = serverInstance + ";" + dbItem.ConfigValue.Split(';')[1];
                        GlobalVariables.logManager.LogMessage(string.Format("{0}- Processing", databaseName));                    
                }

                this.Close();               
            }
            catch (Exception ex)
            {
                GlobalVariables.logManager.LogMessage("Application Terminated with Error :", ex);
                Console.WriteLine("Application Terminated with Error");
                this.Close();
            }
        }

        private void fromDate_ValueChanged(object sender, EventArgs e)
        {

        }
        #endregion
    }
}
