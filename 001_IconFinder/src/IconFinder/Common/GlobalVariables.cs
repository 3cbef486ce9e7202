/*
 * Holds process-wide settings and the SQL text used by the icon migration, and loads the database
 * connection string from the installed DBSettings.xml into GlobalVariables.ConnectionString.
 */
using Dortatia.Global.LogManager;
using System.Linq;

namespace IconFinder.Common
{
    public class GlobalVariables
    {
        public static string ConnectionString = null;
        /// <summary>
        /// UploadIconToDB reads the column by the alias Count.
        /// </summary>
        public const string CheckRecordExists = "select count(*) Count from mticons where Iconkey=@IconKey";
        public const string InsertIconIntoDB = "Insert into mticons(IconKey ,CreatedComputerId ,CreatedBy ,CreatedAt ,CreatedLocationId ,ModifiedComputerId ,ModifiedBy ,ModifiedAt ,ModifiedLocationId ,IsActive ,IconImage) " +
 "values(@IconKey,1,1,'{0}',1,1,1,'{1}',1,1,@BlobImg)";
        public static int exitCode = 0;
        public static string ImgDirectory = "";
        public static LogManager logManager = new LogManager();
    }
    public class CommonGlobalFunctions
    {
        public string ReadConnectionString()
        {
            // The settings file is expected at <install
            // path>\DortatiaEvolution\Bin\DBSettings.xml.
            string DortatiaAppFolderPath = DatabaseReader.Utils.GetDortatiaInstallationPath();
            DortatiaAppFolderPath = DortatiaAppFolderPath + "\\DortatiaEvolution\\Bin";
            string DBConfigFilePath = DortatiaAppFolderPath + "\\DBSettings.xml";
            string message;
            // On failure the message is logged, and the caller sees only the returned string.
            string ConnectionString = DatabaseReader.Utils.GetConfigConnectionString(true, DBConfigFilePath, out message);
            if (!string.IsNullOrEmpty(message))
                GlobalVariables.logManager.LogMessage(message);
            // The global value is replaced even when a failure message was logged, with whatever
            // string the reader returned.
            GlobalVariables.ConnectionString = ConnectionString;
            return ConnectionString;
        }
    }
}
