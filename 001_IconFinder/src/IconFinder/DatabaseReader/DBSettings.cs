/*
 * Checks a DBSettings.xml file and loads the customer's database list from configuration.
 * ValidateDBSetting requires a Databases root with a non-blank first Connectionstring element and
 * a non-blank PracticeCode attribute, and reports the first failed check as a message.
 * LoadDatabases records the customer id in ServerContext and ApplicationContexts, then reads the
 * DATABASES module through ConfigClient.GetValues, which reads that id. The assignment therefore
 * has to come first. IsSameConnectionString compares the configuration manager's connection
 * string, part by part, with those of the primary Master databases.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Xml.Linq;

namespace IconFinder.DatabaseReader
{
    public class DBSettings
    {
        private const string DBSettingFileDoesNotExist = "The DBSettings.xml file is not exists. Please contact System Administrator.";
        private const string DBSettingFileIsNotCorrect = "The database configuration in DBSettings.xml file is not correct. Please contact System Administrator.";
        private const string ConnectionStringDoesNotExistsinDBSetting = "The connection string does not exists in DBSettings.xml file . Please contact System Administrator.";
        private const string PracticeCodeDoesNotExistsinDBSetting = "The practice code does not exists in DBSettings.xml file . Please contact System Administrator.";

        /// <summary>
        /// Returns true only when every check passes, and errorMessage then stays empty. A minimal
        /// passing file is a Databases root carrying a PracticeCode attribute and holding one
        /// non-empty Connectionstring element.
        /// </summary>
        public static bool ValidateDBSetting(bool showErrMsg, string filePath, out string errorMessage)
        {
            errorMessage = string.Empty;

            // A missing file and malformed XML are reported through errorMessage.
            XDocument configDocument;
            try
            {
                configDocument = XDocument.Load(filePath);
            }
            catch (System.IO.IOException)
            {
                // FileNotFoundException and DirectoryNotFoundException derive from IOException, so
                // both end up here, as do other I/O failures. Exceptions outside the two caught
                // types propagate to the caller.
                errorMessage = DBSettingFileDoesNotExist;
                return false;
            }
            catch (System.Xml.XmlException)
            {
                errorMessage = DBSettingFileIsNotCorrect;
                return false;
            }
            // Element on the document matches only the root, so a Databases element nested deeper
            // fails this check.
            XElement dbSetting = configDocument.Element("Databases");
            if (dbSetting == null)
            {
                errorMessage = DBSettingFileIsNotCorrect;
                return false;
            }
            IEnumerable<XElement> connectionstrings = dbSetting.Elements("Connectionstring");
            // Only the first Connectionstring element is checked; any later ones may be blank.
            if (connectionstrings == null || connectionstrings.Count() == 0 || string.IsNullOrWhiteSpace(connectionstrings.First().Value))
            {
                errorMessage = ConnectionStringDoesNotExistsinDBSetting;
                return false;
            }
            // PracticeCode must be an attribute on the Databases root, not a child element.
            IEnumerable<XAttribute> practiceCode = dbSetting.Attributes("PracticeCode");
            if (practiceCode == null || practiceCode.Count() == 0 || string.IsNullOrWhiteSpace(practiceCode.First().Value))
            {
                errorMessage = PracticeCodeDoesNotExistsinDBSetting;
                return false;
            }

            return true;
        }

        public static long LoadDatabases(long customerId, out List<DatabaseObject> dataBaseConfigValues, out string errorMessage)
        {
            dataBaseConfigValues = null;
            errorMessage = string.Empty;
            // The caller gets the values GetDatabasesByCustomer assigns, which replace the
            // defaults set above.
            return GetDatabasesByCustomer(customerId, out dataBaseConfigValues, out errorMessage);
        }

        /// <summary>
        /// get the Databases by customer id
        /// </summary>
        /// <param name="customerId"></param>
        /// <returns></returns>

        private static long GetDatabasesByCustomer(long customerId, out List<DatabaseObject> dataBaseConfigValues, out string errorMessage)
        {
            long statusValue = 0;
            errorMessage = string.Empty;
            // Both contexts keep this id for later calls, including when it is zero or negative.
            ServerContext.CustomerId = ApplicationContexts.CustomerId = customerId;
            IList<ConfigValues> configValuesList = null;
            DatabaseObject databaseConnObj = null;
            dataBaseConfigValues = new List<DatabaseObject>();

            // A customer id of zero or below counts as unknown and returns status 1.
            if (ApplicationContexts.CustomerId > 0)
            {
                // The GetValues status becomes this method's status, and any keys it returned are
                // still turned into entries.
                statusValue = ConfigClient.GetValues("DATABASES", "NA", out configValuesList);
                for (int i = 0; i < configValuesList.Count; i++)
                {
                    // Uses the same filter as ConfigClient.TransformDatabases, but here child keys
                    // only mark their parent as Primary. DISPLAYNAME, TYPE and PRIMARY values are
                    // not applied, and the child keys themselves are added as entries too.
                    List<ConfigKeys> lstFilteredKeys = configValuesList[i].Keys.FindAll(k => k.ConfigKey != "INSTRUMENTATIONDATABASE" && k.ConfigKey !="SECONDARYREADABLEDATABASE" );

                    // bind the selected values
                    foreach (ConfigKeys key in lstFilteredKeys)
                    {
                        databaseConnObj = new DatabaseObject();
                        databaseConnObj.ConfigKey = key.ConfigKey;
                        databaseConnObj.ConfigValue = key.ConfigValue;
                        databaseConnObj.DisplayName = key.ConfigKey;
                        databaseConnObj.Type = DatabaseType.Other;
                        List<ConfigKeys> ChildKeys = configValuesList[i].Keys.FindAll(k => k.ParentConfigKeyId == key.ConfigKeyId);
                        if (ChildKeys != null && ChildKeys.Count > 0)
                        {
                            databaseConnObj.Primary = true;
                        }
                        dataBaseConfigValues.Add(databaseConnObj);
                    }
                }
            }
            else
            {
                // CustomerCode is read from ApplicationContexts; this method does not set it.
                errorMessage = "Practice does not exists with code as " + ApplicationContexts.CustomerCode;
                statusValue = 1;
            }
            return statusValue;
        }

        /// <summary>
        /// Returns true when at least one primary Master database has a connection string whose
        /// every name=value pair also appears in ServerContext.ConfigManagerConnectionString with
        /// an equal value. Names and values are lower-cased, except password values, which compare
        /// case-sensitively. Source pairs that the target lacks do not matter. For example, source
        /// Server=DB1;Password=Ab matches target server=db1;password=Ab, but not Password=ab.
        /// </summary>
        private static bool IsSameConnectionString(IList<DatabaseObject> objConfigClients)
        {
            bool isSameConn = true;
            StringBuilder constructedConnectionStringSrv = new StringBuilder();
            string[] sourceConnectionStringSplit = null;
            if (string.IsNullOrEmpty(ServerContext.ConfigManagerConnectionString))
            {
                return false;
            }
            if (objConfigClients.Count == 0)
            {
                return false;
            }
            sourceConnectionStringSplit = ServerContext.ConfigManagerConnectionString.Split(';');
            if (sourceConnectionStringSplit.Length == 0)
            {
                return false;
            }
            Dictionary<string, string> dctSourceValues = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
            // Only entries with Type Master and Primary true are compared, and having none gives
            // false.
            var ConfigManagers = objConfigClients.Where(str => str.Type == DatabaseType.Master && str.Primary == true);
            if (ConfigManagers == null || ConfigManagers.Count() == 0)
            {
                return false;
            }
            foreach (var configClient in ConfigManagers)
            {
                dctSourceValues = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
                isSameConn = true;
                String[] targetConnectionStringSplit = configClient.ConfigValue.Split(';');
                if (targetConnectionStringSplit.Length == 0)
                {
                    return false;
                }
                foreach (String str in sourceConnectionStringSplit)
                {
                    String[] strobj = str.Split('=');
                    // Segments without exactly one '=', such as an empty trailing segment or a
                    // value containing '=', are left out of the source dictionary.
                    if (strobj.Length == 2)
                    {
                        if (strobj[0].ToLower() == "password")
                        {
                            constructedConnectionStringSrv.Append(strobj[1]);
                        }
                        else
                        {
                            constructedConnectionStringSrv.Append(strobj[1].ToLower());
                        }
                        dctSourceValues.Add(strobj[0].ToLower(), constructedConnectionStringSrv.ToString());
                        constructedConnectionStringSrv.Clear();
                    }
                }
                constructedConnectionStringSrv.Clear();
                foreach (String strTar in targetConnectionStringSplit)
                {
                    String[] strobj = strTar.Split('=');
                    // Target segments of that shape are skipped rather than counted as a mismatch.
                    if (strobj.Length != 2)
                    {
                        continue;
                    }
                    if (strobj[0].ToLower() == "password")
                    {
                        constructedConnectionStringSrv.Append(strobj[1]);
                    }
                    else
                    {
                        constructedConnectionStringSrv.Append(strobj[1].ToLower());
                    }
                    // The value is matched against the source value under the same key.
                    if (!dctSourceValues.ContainsKey(strobj[0].ToLower()) || dctSourceValues[strobj[0].ToLower()] != constructedConnectionStringSrv.ToString())
                    {
                        isSameConn = false;
                        break;
                    }
                    constructedConnectionStringSrv.Clear();
                }
                constructedConnectionStringSrv.Clear();
                // The first target that matches ends the search with true; otherwise the result is
                // that of the last target checked.
                if (isSameConn)
                {
                    break;
                }
            }
            return isSameConn;
        }

    }
}
