/*
 * Reads module and sub-module configuration, hands it back through out parameters and returns a
 * status code from ErrorConstants instead of throwing, with 0 meaning success. GetValues queries
 * ConfigManager directly, using ServerContext's connection string and customer id. The single-key
 * GetValue overloads look first in the all-config cache entry, and the string overload also uses a
 * per-key cache. Values flagged IsEncrypted == 1 pass through EncrypDecrypt.Decrypt before they
 * are returned. Transform turns a DATABASES configuration into a list of DatabaseObject entries.
 */
using System;
using System.Collections.Generic;
using System.Configuration;
using System.IO;
using System.Linq;

namespace IconFinder.DatabaseReader
{
    public static class ConfigClient
    {
        /// <summary>
        /// Holds the ConfigManager status from the most recent cache-miss read in the string
        /// GetValue; all callers share it.
        /// </summary>
        public static long error = 0;

        private static string GetAppBuildNo()
        {
            // Throws when ReleaseVersion is absent from appSettings, and GetValue then returns
            // that failure as ConfigClientException.
            return ConfigurationManager.AppSettings["ReleaseVersion"].ToString();
        }
        /// <summary>
        /// GetValues
        /// </summary>
        /// <param name="moduleName"></param>
        /// <param name="subModuleName"></param>
        /// <returns></returns>
        public static long GetValues(string moduleName, string subModuleName, out IList<ConfigValues> objConfigValuesList)
        {
            // The list starts empty, so callers get a non-null list when validation returns early.
            objConfigValuesList = new List<ConfigValues>();
            try
            {
                if (string.IsNullOrWhiteSpace(moduleName))
                {
                    return ErrorConstants.ModuleNameError;
                }
                if (string.IsNullOrWhiteSpace(subModuleName))
                {
                    return ErrorConstants.SubModuleNameError;
                }
                ConfigSettings objConfigSettings = new ConfigSettings();
                // Names are upper-cased and trimmed, so "databases " and "DATABASES" select the
                // same module.
                objConfigSettings.ModuleName = moduleName.ToUpper().Trim();
                objConfigSettings.SubModuleName = subModuleName.ToUpper().Trim();
                // The customer id is taken from ServerContext, so it must already be set;
                // DBSettings.GetDatabasesByCustomer sets it before calling here.
                objConfigSettings.CustomerId = ServerContext.CustomerId;
                ConfigManager objConfigManager = new ConfigManager();
                objConfigManager.ConnectionString = ServerContext.ConfigManagerConnectionString;
                // ConfigManager's status becomes the result, while the values are still decrypted
                // afterwards.
                long result = objConfigManager.Get(objConfigSettings, out objConfigValuesList);
                if (objConfigValuesList.Count > 0)
                {
                    for (int i = 0; i < objConfigValuesList.Count; i++)
                    {
                        //decrypt
                        ConfigValues config = objConfigValuesList[i];
                        foreach (ConfigKeys key in config.Keys)
                        {
                            // Decryption overwrites ConfigValue on the returned key objects;
                            // encrypted keys with blank values are left as they are.
                            if (key.IsEncrypted == 1 && !string.IsNullOrWhiteSpace(key.ConfigValue))
                            {
                                key.ConfigValue = EncrypDecrypt.Decrypt(key.ConfigValue, true);
                            }
                        }
                        //decrypt end
                        objConfigValuesList[i] = config;
                    }
                }
                return result;
            }
            catch (FileNotFoundException)
            {
                // A FileNotFoundException from any step maps to DBSettingsFileNotFound.
                return ErrorConstants.DBSettingsFileNotFound;
            }
            catch (FormatException)
            {
                // Any FormatException maps to DecryptError, including one raised while decrypting.
                return ErrorConstants.DecryptError;
            }
            catch (Exception)
            {
                return ErrorConstants.ConfigClientException;
            }
        }

        /// <summary>
        /// Reads a config value as an integer
        /// </summary>
        public static long GetValue(string configkey, string moduleName, string subModuleName, out int value)
        {
            string strValue = string.Empty;
            long result = 0;
            value = 0;
            // The int overload delegates to the string overload, so caching and decryption work
            // the same for both.
            result = GetValue(configkey, out strValue, moduleName, subModuleName);
            // Parsing is attempted only for status 0 and a non-empty string. Text that is not an
            // integer, such as 12.5 or abc, leaves value at 0 while the returned status stays 0.
            if (result == 0 && !string.IsNullOrEmpty(strValue))
            {
                int.TryParse(strValue, out value);
            }
            return result;
        }

        /// <summary>
        /// Reads a config value from the cache
        /// </summary>
        public static long GetValue(string configkey, out string value, string moduleName, string subModuleName)
        {
            value = string.Empty;
            List<ConfigValues> allConfigValues = new List<ConfigValues>();
            try
            {
                if (string.IsNullOrWhiteSpace(configkey))
                {
                    return ErrorConstants.ConfigKeyError;
                }
                if (string.IsNullOrWhiteSpace(moduleName))
                {
                    return ErrorConstants.ModuleNameError;
                }
                if (string.IsNullOrWhiteSpace(subModuleName))
                {
                    return ErrorConstants.SubModuleNameError;
                }
                ConfigSettings objConfigSettings = new ConfigSettings();
                objConfigSettings.ConfigKey = configkey.ToUpper().Trim();
                // AppSettings gives null for a missing AppType, so ToString throws and the method
                // returns ConfigClientException.
                objConfigSettings.AppType = ConfigurationManager.AppSettings["AppType"].ToString();
                objConfigSettings.AppBuildVersion = GetAppBuildNo();
                objConfigSettings.ModuleName = moduleName.ToUpper().Trim();
                objConfigSettings.SubModuleName = subModuleName.ToUpper().Trim();
                objConfigSettings.CustomerId = ServerContext.CustomerId;
                // The per-key cache key joins the upper-cased key, app type, build version, module
                // and sub-module with no separator. For example, TIMEOUT, WEB, 5, DATABASES and NA
                // give TIMEOUTWEB5DATABASESNA.
                string strKey = objConfigSettings.ConfigKey + objConfigSettings.AppType + objConfigSettings.AppBuildVersion + objConfigSettings.ModuleName + objConfigSettings.SubModuleName;
                // When the all-config entry exists it is the only source, and neither the per-key
                // cache nor ConfigManager is consulted. The status is then 0 even if no module or
                // key matches, which leaves value empty.
                if (Caching.IsCacheExists(ConfigConstants.AllConfigCacheKey))
                {
                    allConfigValues = Caching.GetItem(ConfigConstants.AllConfigCacheKey) as List<ConfigValues>;
                    if (allConfigValues != null && allConfigValues.Count > 0)
                    {
                        // Module and sub-module must equal the upper-cased names exactly, and only
                        // the first match in the list is used.
                        ConfigValues config = allConfigValues.Find(s => s.ModuleName == objConfigSettings.ModuleName && s.SubModuleName == objConfigSettings.SubModuleName);
                        if (config != null && config.Keys != null && config.Keys.Count > 0)
                        {
                            ConfigKeys key = config.Keys.Find(k => k.ConfigKey == objConfigSettings.ConfigKey);
                            if (key != null && !string.IsNullOrWhiteSpace(key.ConfigValue))
                            {
                                // Only the string put into value is decrypted; the cached key
                                // keeps its stored text.
                                if (key.IsEncrypted == 1)
                                {
                                    value = EncrypDecrypt.Decrypt(key.ConfigValue, true);
                                }
                                else
                                {
                                    value = key.ConfigValue;
                                }
                            }
                        }
                    }
                    return 0;
                }
                // On a cache miss the key is read through ConfigManager and the value is copied
                // into the cache only when it is set; ConfigManager's status is returned.
                if (!Caching.IsCacheExists(strKey))
                {
                    ConfigManager objConfigManager = new ConfigManager();
                    objConfigManager.ConnectionString = ServerContext.ConfigManagerConnectionString;
                    IList<ConfigValues> configValuesList;
                    error = objConfigManager.Get(objConfigSettings, out configValuesList);
                    // The keys of every returned ConfigValues are searched, and the first one
                    // whose key equals the upper-cased key wins. App type and build version are
                    // sent to ConfigManager but are not compared here.
                    ConfigKeys configKey = configValuesList.SelectMany(c => c.Keys).FirstOrDefault(k => k.ConfigKey == objConfigSettings.ConfigKey);
                    if (configKey != null)
                    {
                        objConfigSettings.ConfigValue = configKey.ConfigValue;
                        objConfigSettings.IsEncrypted = configKey.IsEncrypted;
                    }
                    if (!string.IsNullOrEmpty(objConfigSettings.ConfigValue))
                    {
                        if (objConfigSettings.IsEncrypted == 1)
                        {
                            value = EncrypDecrypt.Decrypt(objConfigSettings.ConfigValue, true);
                        }
                        else
                        {
                            value = objConfigSettings.ConfigValue;
                        }
                        // The decrypted text is what gets cached, so later hits return it without
                        // decrypting again. An empty result is not cached, so each later call for
                        // that key queries ConfigManager again.
                        Caching.AddCache(strKey, value);
                    }
                    return error;
                }
                // A per-key cache hit returns status 0, and Convert.ToString turns a null cached
                // item into an empty string.
                value = Convert.ToString(Caching.GetItem(strKey));
                return 0;
            }
            catch (FileNotFoundException)
            {
                return ErrorConstants.DBSettingsFileNotFound;
            }
            catch (Exception)
            {
                return ErrorConstants.ConfigClientException;
            }
        }

        /// <summary>
        /// Reads a config key with its child keys from the cache
        /// </summary>
        public static long GetValue(string configkey, string moduleName, string subModuleName, out ConfigValues objConfigValues)
        {
            // Keys is created up front, so every early return still gives callers an empty list
            // rather than null.
            objConfigValues = new ConfigValues();
            objConfigValues.Keys = new List<ConfigKeys>();
            List<ConfigValues> allConfigValues = null;
            try
            {
                if (string.IsNullOrWhiteSpace(configkey))
                {
                    return ErrorConstants.ConfigKeyError;
                }
                if (string.IsNullOrWhiteSpace(moduleName))
                {
                    return ErrorConstants.ModuleNameError;
                }
                if (string.IsNullOrWhiteSpace(subModuleName))
                {
                    return ErrorConstants.SubModuleNameError;
                }
                // The upper-cased names serve both for the cache lookup and as the names stored on
                // the result.
                moduleName = moduleName.ToUpper().Trim();
                objConfigValues.ModuleName = moduleName;
                subModuleName = subModuleName.ToUpper().Trim();
                objConfigValues.SubModuleName = subModuleName;
                objConfigValues.CustomerId = ServerContext.CustomerId;
                // Only the all-config cache is read here. When that entry is absent nothing is
                // loaded, and the method falls through to status 0 with an empty Keys list.
                if (Caching.IsCacheExists(ConfigConstants.AllConfigCacheKey))
                {
                    allConfigValues = Caching.GetItem(ConfigConstants.AllConfigCacheKey) as List<ConfigValues>;
                    if (allConfigValues != null && allConfigValues.Count > 0)
                    {
                        ConfigValues config = allConfigValues.Find(s => s.ModuleName == moduleName && s.SubModuleName == subModuleName);
                        if (config != null && config.Keys != null && config.Keys.Count > 0)
                        {
                            // Config keys are compared upper-cased, like the string overload.
                            ConfigKeys key = config.Keys.Find(k => k.ConfigKey == configkey.ToUpper().Trim());
                            if (key != null && !string.IsNullOrWhiteSpace(key.ConfigValue))
                            {
                                if (key.IsEncrypted == 1)
                                {
                                    // A copy is decrypted, so the cached key keeps its encrypted
                                    // value for later reads.
                                    key = new ConfigKeys { ConfigKeyId = key.ConfigKeyId, ConfigKey = key.ConfigKey, ConfigValue = EncrypDecrypt.Decrypt(key.ConfigValue, true), IsEncrypted = key.IsEncrypted, ParentConfigKeyId = key.ParentConfigKeyId, ChildKeys = key.ChildKeys };
                                }
                                // The matched key comes first in Keys, followed by its direct
                                // children in list order. For example, with A (id 1), B (id 2,
                                // parent 1) and C (parent 2), asking for A yields Keys [A, B], and
                                // B.ChildKeys holds C.
                                objConfigValues.Keys.Add(key);
                                // Children are matched on ConfigKeyId, which the decrypted copy
                                // keeps from the cached key.
                                List<ConfigKeys> childKeys = config.Keys.FindAll(k => k.ParentConfigKeyId == key.ConfigKeyId);
                                foreach (ConfigKeys childKey in childKeys)
                                {
                                    // Each child's subtree is built from the list without the
                                    // direct children. GetChildKeys sets ChildKeys on the objects
                                    // taken from the cached list itself. The child values are
                                    // added without the decryption that the matched key received.
                                    GetChildKeys(childKey, config.Keys.Except(childKeys).ToList());
                                    objConfigValues.Keys.Add(childKey);
                                }
                            }
                        }
                    }
                    return 0;
                }
            }
            catch (FileNotFoundException)
            {
                return ErrorConstants.DBSettingsFileNotFound;
            }
            catch (Exception)
            {
                return ErrorConstants.ConfigClientException;
            }
            return 0;
        }

        /// <summary>
        /// Assigns to key those keys in the pool whose ParentConfigKeyId equals key's ConfigKeyId,
        /// then repeats for each of them. Each recursive call gets the pool minus the children just
        /// found, so the pool shrinks at every level that has children and the recursion ends. A
        /// key with no children keeps whatever ChildKeys it already had.
        /// </summary>
        private static void GetChildKeys(ConfigKeys key, List<ConfigKeys> keys)
        {
            if (keys == null)
            {
                return;
            }
            List<ConfigKeys> childKeys = keys.FindAll(k => k.ParentConfigKeyId == key.ConfigKeyId);
            if (childKeys == null)
            {
                return;
            }
            if (childKeys.Count == 0)
            {
                return;
            }
            key.ChildKeys = new List<ConfigKeys>();
            key.ChildKeys.AddRange(childKeys);
            foreach (ConfigKeys childKey in childKeys)
            {
                GetChildKeys(childKey, keys.Except(childKeys).ToList());
            }
        }

        /// <summary>
        /// Builds one DatabaseObject per key, except INSTRUMENTATIONDATABASE and
        /// SECONDARYREADABLEDATABASE, starting from the key name as display name and type Other.
        /// Child keys such as DISPLAYNAME are themselves in config.Keys, so they also become
        /// entries. Primary is set to true only for a key that has children. When config is null or
        /// has no keys, configObject is an empty list.
        /// </summary>
        private static long TransformDatabases(ConfigValues config, out object configObject)
        {
            DatabaseObject databaseConnObj = null;
            IList<DatabaseObject> databaseList = new List<DatabaseObject>();
            configObject = databaseList;
            if (config != null && config.Keys != null && config.Keys.Count > 0)
            {
                List<ConfigKeys> lstFilteredKeys = config.Keys.FindAll(k => k.ConfigKey != "INSTRUMENTATIONDATABASE" && k.ConfigKey != "SECONDARYREADABLEDATABASE");
                foreach (ConfigKeys key in lstFilteredKeys)
                {
                    databaseConnObj = new DatabaseObject();
                    databaseConnObj.ConfigKey = key.ConfigKey;
                    databaseConnObj.ConfigValue = key.ConfigValue;
                    databaseConnObj.DisplayName = key.ConfigKey;
                    databaseConnObj.Type = DatabaseType.Other;
                    List<ConfigKeys> ChildKeys = config.Keys.FindAll(k => k.ParentConfigKeyId == key.ConfigKeyId);
                    if (ChildKeys != null && ChildKeys.Count > 0)
                    {
                        databaseConnObj.Primary = true;
                        foreach (ConfigKeys childKey in ChildKeys)
                        {
                            switch (childKey.ConfigKey)
                            {
                                case "DISPLAYNAME":
                                    if (!string.IsNullOrEmpty(childKey.ConfigValue))
                                    {
                                        databaseConnObj.DisplayName = childKey.ConfigValue;
                                    }
                                    break;
                                case "TYPE":
                                    if (!string.IsNullOrEmpty(childKey.ConfigValue))
                                    {
                                        // Enum.Parse is case-sensitive here and throws on a name
                                        // that DatabaseType does not define; nothing in this class
                                        // catches that exception.
                                        databaseConnObj.Type = (DatabaseType)Enum.Parse(typeof(DatabaseType), childKey.ConfigValue);
                                    }
                                    break;
                                case "PRIMARY":
                                    // Primary is true for any key with children unless this value
                                    // says otherwise.
                                    if (!string.IsNullOrEmpty(childKey.ConfigValue))
                                    {
                                        // Only the exact text 1 keeps Primary true; a value such
                                        // as true or 0 sets it to false.
                                        databaseConnObj.Primary = childKey.ConfigValue == "1";
                                    }
                                    break;
                            }
                        }
                    }
                    databaseList.Add(databaseConnObj);
                }
                configObject = databaseList;
            }
            return 0;
        }

        /// <summary>
        /// Only ConfigType.DataBases produces a result, a List&lt;DatabaseObject&gt; returned as
        /// object, and any other type leaves configObject null. The status is 0 in every case,
        /// including when no database keys were found.
        /// </summary>
        public static long Transform(ConfigValues config, ConfigType configType, out object configObject)
        {
            configObject = null;
            if (configType == ConfigType.DataBases)
            {
                TransformDatabases(config, out configObject);
            }
            return 0;
        }
    }

}
