/*
 * Provides the configuration and data-access helpers the form relies on. One helper pulls an
 * encrypted connection string and practice code out of an XML settings file, decrypting both with
 * Triple DES, and stores the practice code in ApplicationContexts.CustomerCode. Others normalize
 * connection strings, look up a customer id by code through a stored procedure, and load encrypted
 * database config rows for a customer. Both SQL helpers connect through
 * GlobalVariables.ConnectionString, so it must be set before they run. Caching wraps the
 * process-wide default MemoryCache, and Utils also reads an install directory from the registry
 * and checks file-system access rules for the current user.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using IconFinder.Common;
using System.Runtime.Caching;
using System.Security.AccessControl;
using System.Security.Cryptography;
using System.Text;
using System.IO;
using Microsoft.Win32;
using System.Linq;
using System.Xml;
using IconFinder.Properties;

namespace IconFinder.DatabaseReader
{
    public class ConfigManager
    {
        public string ConnectionString { get; set; }

        /// <summary>
        /// To Fetch Config Settings from the database
        /// </summary>
        /// <param name="objConfigSettings"></param>
        /// <param name="objConfigValuesList"></param>
        /// <returns></returns>
        public long Get(ConfigSettings objConfigSettings, out IList<ConfigValues> objConfigValuesList)
        {
            // Selects the active, encrypted, non-empty DATABASES keys of the customer's active
            // Windows config. The subquery yields this key's own ID when a child key named Primary
            // points at it, otherwise NULL, which becomes ParentConfigKeyId 0 below.
            string query = @" SELECT 
			 V.ID,
			 V.[CONFIGKEY],    
             V.[CONFIGVALUE],    
             V.[ISENCRYPTED], 
             (select parentid from configkey where parentid=v.id and configkey = 'Primary') as parentid    
      FROM   [dbo].[CONFIGKEY] V    
             INNER JOIN [dbo].[CONFIG] M    
                     ON V.[CONFIGID] = M.[ID]    
      WHERE  M.[MODULENAME] = 'DATABASES'    
             AND M.[APPTYPE] = 'Windows'    
             AND M.[ISACTIVE] = 1    
             AND V.[ISACTIVE] = 1    
			 AND M.[CUSTOMERID] = @CustomerId    
			 AND V.[IsEncrypted]   = 1
			 AND V.[ConfigValue]   <> ''";
            ConfigKeys objConfigKeys = null;
            // Stays 0 on success; any exception replaces it with
            // ErrorConstants.ConfigManagerException instead of propagating.
            long errorCode = 0;
            // Created before the try, so callers always receive a list through the out parameter,
            // and rows read before a failure remain in it.
            objConfigValuesList = new List<ConfigValues>();
            try
            {
                using (var conn = new SqlConnection())
                {
                    if (conn.State == ConnectionState.Closed)
                    {
                        // Uses GlobalVariables.ConnectionString, so that value must already be set
                        // when Get is called.
                        conn.ConnectionString = GlobalVariables.ConnectionString;
                        conn.Open();
                    }

                    var cmd = new SqlCommand
                    {
                        Connection = conn,
                        CommandType = CommandType.Text,
                        CommandText = query
                    };
                    cmd.Parameters.AddWithValue("@CustomerId", objConfigSettings.CustomerId);
                    IDataReader idReader = cmd.ExecuteReader();
                    using (idReader)
                    {
                        // Ordinals are looked up once before the loop and reused for every row;
                        // the case-insensitive fallback of GetOrdinal lets ParentId match the
                        // lower-case parentid alias.
                        int configKey = idReader.GetOrdinal("ConfigKey");
                        int configValue = idReader.GetOrdinal("ConfigValue");
                        int isEncrypted = idReader.GetOrdinal("IsEncrypted");
                        int id = idReader.GetOrdinal("ID");
                        int parentId = idReader.GetOrdinal("ParentId");

                        while (idReader.Read())
                        {
                            // Each row becomes its own ConfigValues holding a one-element Keys
                            // list, so the output has exactly one entry per row.
                            var objConfigValues = new ConfigValues();
                            objConfigValues.Keys = new List<ConfigKeys>();
                            // The typed getters do no conversion, so ID must be bigint and
                            // ISENCRYPTED smallint; otherwise the read throws and the error code
                            // is returned.
                            objConfigKeys = new ConfigKeys()
                            {
                                ConfigKeyId = idReader.GetInt64(id),
                                ConfigKey = idReader.GetString(configKey),
                                ConfigValue = idReader.GetString(configValue),
                                IsEncrypted = idReader.GetInt16(isEncrypted),
                                ParentConfigKeyId = idReader.IsDBNull(parentId) ? 0 : idReader.GetInt64(parentId)
                            };
                            objConfigValues.Keys.Add(objConfigKeys);
                            objConfigValuesList.Add(objConfigValues);
                        }
                    }
                }
            }
            catch (Exception)
            {
                errorCode = ErrorConstants.ConfigManagerException;
            }
            return errorCode;
        }
    }

    public class Caching
    {
        /// <summary>
        /// MemoryCache.Default is one instance for the whole process, so every Caching call shares
        /// the same entries.
        /// </summary>
        private static readonly MemoryCache _objectCache = MemoryCache.Default;

        public static void AddCache(string cacheKey, object cacheItem)
        {
            // A default CacheItemPolicy sets no expiration, so an entry stays until it is removed
            // or evicted under memory pressure. Set replaces any entry already stored under the
            // key.
            var policy = new CacheItemPolicy();
            _objectCache.Set(cacheKey, cacheItem, policy);
        }

        public static object GetItem(string cacheKey)
        {
            // Returns null when the key is absent.
            return _objectCache[cacheKey];
        }

        public static void RemoveCache(string cacheKey)
        {
            if (IsCacheExists(cacheKey))
                _objectCache.Remove(cacheKey);
        }

        public static bool IsCacheExists(string cacheKey)
        {
            return _objectCache.Contains(cacheKey);
        }

        public static void ClearAll()
        {
            // Keys are copied into a list first, so removal does not happen while the cache is
            // being enumerated.
            var cacheKeys = _objectCache.Select(keyValue => keyValue.Key).ToList();
            foreach (string cacheKey in cacheKeys)
            {
                _objectCache.Remove(cacheKey);
            }
        }
    }

    /// <summary>
    /// Extends ConfigKeys with audit ids and an active flag; ConfigManager.Get reads only its
    /// CustomerId.
    /// </summary>
    public class ConfigSettings : ConfigKeys
    {
        public long CreatedBy { get; set; }
        public long CreatedComputerId { get; set; }
        public long CreatedLocationId { get; set; }
        public long ModifiedBy { get; set; }
        public long ModifiedComputerId { get; set; }
        public long ModifiedLocationId { get; set; }
        public short IsActive;
    }

    /// <summary>
    /// Triple DES helpers in ECB mode with PKCS7 padding. Text goes through UTF-8 and ciphertext
    /// through Base64, and Encrypt and Decrypt only round-trip when both use the same useHashing
    /// flag.
    /// </summary>
    public static class EncrypDecrypt
    {
        // Note: The key is used to encrypt and decrypt - do not change it
        private const string Key = "<encryption-key>";

        /// <summary>
        /// This method can encrypt the text.
        /// In the case of config values I can use this method to encrypt while uploading the connection string and practice code
        /// </summary>
        /// <param name="toEncrypt">Actual string</param>
        /// <param name="useHashing">useHashing true/false</param>
        /// <returns></returns>
        public static string Encrypt(string toEncrypt, bool useHashing)
        {
            byte[] keyArray;
            byte[] toEncryptArray = Encoding.UTF8.GetBytes(toEncrypt);
            // With hashing, the 16-byte MD5 digest of Key becomes the Triple DES key. Without it,
            // Key's UTF-8 bytes are used directly, and they must be 16 or 24 bytes long or
            // assigning tdes.Key throws.
            if (useHashing)
            {
                var hashmd5 = new MD5CryptoServiceProvider();
                keyArray = hashmd5.ComputeHash(Encoding.UTF8.GetBytes(Key));
                hashmd5.Clear();
            }
            else
                keyArray = Encoding.UTF8.GetBytes(Key);
            var tdes = new TripleDESCryptoServiceProvider
            {
                Key = keyArray,
                Mode = CipherMode.ECB,
                Padding = PaddingMode.PKCS7
            };
            ICryptoTransform cTransform = tdes.CreateEncryptor();
            // PKCS7 pads to the next multiple of 8 bytes and always adds at least one byte. So 3
            // input bytes give 8 cipher bytes (12 Base64 characters), and 8 input bytes give 16
            // (24 characters).
            byte[] resultArray = cTransform.TransformFinalBlock(toEncryptArray, 0, toEncryptArray.Length);
            tdes.Clear();
            return Convert.ToBase64String(resultArray, 0, resultArray.Length);
        }

        /// <summary>
        /// This method can decrypt the text.
        /// In the case of config values I can use this method to decrypt the connection string and practice code
        /// </summary>
        /// <param name="cipherString">encrypted string</param>
        /// <param name="useHashing">useHashing true/false</param>
        /// <returns></returns>
        public static string Decrypt(string cipherString, bool useHashing)
        {
            byte[] keyArray;
            // Throws FormatException when cipherString is not valid Base64. A wrong key or flag
            // typically surfaces as a CryptographicException from the padding check in
            // TransformFinalBlock.
            byte[] toDecryptArray = Convert.FromBase64String(cipherString);
            if (useHashing)
                using (var hashmd5 = new MD5CryptoServiceProvider())
                    keyArray = hashmd5.ComputeHash(Encoding.UTF8.GetBytes(Key));
            else
                keyArray = Encoding.UTF8.GetBytes(Key);

            using (var tdes = new TripleDESCryptoServiceProvider
            {
                Key = keyArray,
                Mode = CipherMode.ECB,
                Padding = PaddingMode.PKCS7
            })
            using (var cTransform = tdes.CreateDecryptor())
            {
                byte[] resultArray = cTransform.TransformFinalBlock(toDecryptArray, 0, toDecryptArray.Length);

                return Encoding.UTF8.GetString(resultArray);
            }
        }
    }

    public class Users
    {
        private GetActiveLicensedUsers ObjGetActiveUsers = new GetActiveLicensedUsers();
        /// <summary>
        /// Delegates to GetActiveLicensedUsers and returns 0 when no customer matches the code.
        /// </summary>
        public long GetUserIdByCode(string code)
        {
            return ObjGetActiveUsers.GetCustomerIdByCode(code);
        }
    }

    public class GetActiveLicensedUsers
    {
        public long GetCustomerIdByCode(string customerCode)
        {
            long id = 0;
            try
            {
                // The 0 passed here is forwarded unchanged as @RowInactive to the stored
                // procedure.
                DataSet ds = GetCustomerByCode(customerCode, 0);
                // Only the Id of the first row of the first result set is used. No row leaves id
                // at 0, and a non-numeric Id makes long.Parse throw to the caller.
                if (ds != null && ds.Tables.Count > 0 && ds.Tables[0].Rows.Count > 0)
                {
                    id = long.Parse(ds.Tables[0].Rows[0]["Id"].ToString());
                }
            }
            catch (Exception)
            {
                throw;
            }
            return id;
        }

        public DataSet GetCustomerByCode(string code, int rowInActive)
        {
            var data = new DataSet();
            // The connection is never opened explicitly: SqlDataAdapter.Fill opens a closed
            // connection and closes it again, and the using block disposes it afterwards.
            using (var conn = new SqlConnection(GlobalVariables.ConnectionString))
            {
                var cmd = new SqlCommand("usp_GetCustomerInfoByCode", conn);
                cmd.CommandType = CommandType.StoredProcedure;
                cmd.Parameters.Add(new SqlParameter("@Code", code));
                cmd.Parameters.Add(new SqlParameter("@RowInactive", rowInActive));

                var da = new SqlDataAdapter(cmd);
                // Fill adds one DataTable to the DataSet for each result set the procedure
                // returns.
                da.Fill(data);
            }
            return data;
        }
    }

    internal class Utils
    {
        #region Method to Get Dortatia Installation Path

        /// <summary>
        /// Uses the second path when the process is 64-bit (IntPtr.Size 8) and the first otherwise,
        /// then reads KeyName. Any exception, such as a missing subkey, is swallowed, and a null
        /// value becomes an empty string, so callers always get a string.
        /// </summary>
        private static string GetIniFilePath(RegistryKey Hive, string RegistryKey32, string RegistryKey64, string KeyName)
        {
            var path = RegistryKey32;
            var tempPath = string.Empty;

            try
            {
                if (IntPtr.Size == 8)
                {
                    path = RegistryKey64;
                }

                tempPath = Read(Hive, path, KeyName);
            }
            catch
            {
            }

            return tempPath ?? string.Empty;
        }

        public static string Read(RegistryKey hive, string subKey, string keyName)
        {
            var value = string.Empty;

            // Opens the 64-bit view of HKEY_LOCAL_MACHINE. When subKey does not exist, OpenSubKey
            // returns null and the GetValue call throws; a non-string value makes the cast throw.
            using (var key = RegistryKey.OpenBaseKey(RegistryHive.LocalMachine, RegistryView.Registry64))
            using (var sk1 = key.OpenSubKey(subKey))
            {
                value = (string)sk1.GetValue(keyName);
            }

            return value;
        }

        public static string GetDortatiaInstallationPath()
        {
            string installationPath = string.Empty;
            GlobalVariables.logManager.LogMessage("Trying to get registry file.");

            // The second key pair is tried only when the first yields an empty or whitespace
            // result; if neither has MAINDIR, an empty string is logged and returned.
            installationPath = GetIniFilePath(
                       Registry.LocalMachine,
                       @"SOFTWARE\NZEvolution",
                       @"SOFTWARE\Wow6432Node\NZEvolution",
                       "MAINDIR");

            if (string.IsNullOrWhiteSpace(installationPath))
            {
                installationPath = GetIniFilePath(
                           Registry.LocalMachine,
                           @"SOFTWARE\QUAVITRA Evolution",
                           @"SOFTWARE\Wow6432Node\QUAVITRA Evolution",
                           "MAINDIR");
            }
            GlobalVariables.logManager.LogMessage("Ini File Paht: " + installationPath);
            return installationPath;
        }

        #endregion

        #region Methods For Connection String
        public static string GetConnectionStringWithAppName(string connectionString)
        {
            // Passes BaseConstants.ApplicationName as the value as well as the keyword.
            return GetConnectionStringWithAppName(connectionString, BaseConstants.ApplicationName);
        }

        public static string GetConnectionStringWithAppName(string connectionString, string applicationName)
        {
            // The test is a case-insensitive substring search over the whole string. An existing
            // keyword, or the same text anywhere inside a value, prevents appending; a null
            // connectionString throws here.
            if (!connectionString.ToLower().Contains(BaseConstants.ApplicationName.ToLower()))
            {
                connectionString += ";" + BaseConstants.ApplicationName + "=" + applicationName;
            }

            // The result is always normalized: "Data Source=S1;Initial Catalog=Db" with name "X"
            // becomes "initial catalog=db;data source=s1;user id=;password=;application name=X".
            return Utils.FormatConnectionString(connectionString);
        }

        public static string FormatConnectionString(string connectionString)
        {
            var items = connectionString.Split(';');
            var newConnectionString = new StringBuilder();
            if (items.Length == 0)
                return connectionString;

            //Catalog[0], data source[1], user id[2], password[3], application name[4]; other keywords are kept as they are
            var itemList = new string[5];
            foreach (var item in items)
            {
                // Splitting only at the first '=' keeps any '=' inside a value such as a password
                // intact. Segments without '=', including empty ones from a trailing ';', are
                // discarded.
                var itemPair = item.Split(new[] { '=' }, 2);
                if (itemPair.Length == 2)
                {
                    // Keywords are matched after trimming and lower-casing, but values are not
                    // trimmed. A repeated keyword keeps its last value, and aliases such as Server
                    // or Database fall through to the default branch.
                    switch (itemPair[0].Trim().ToLower())
                    {
                        case "initial catalog":
                            // Catalog, data source and user id values are lower-cased, while
                            // password and application name keep their case.
                            itemList[0] = itemPair[1].ToLower();
                            break;
                        case "data source":
                            itemList[1] = itemPair[1].ToLower();
                            break;
                        case "user id":
                            itemList[2] = itemPair[1].ToLower();
                            break;
                        case "password":
                            itemList[3] = itemPair[1];
                            break;
                        case "application name":
                            itemList[4] = itemPair[1];
                            break;
                        default:
                            // Unrecognized pairs are copied verbatim and end up before the five
                            // fixed keywords in the output.
                            newConnectionString.Append(item + ";");
                            break;
                    }
                }
            }
            // All five keywords are always written in this order, each with an empty value when
            // the input lacked it.
            newConnectionString.Append("initial catalog=" + itemList[0]);
            newConnectionString.Append(";");
            newConnectionString.Append("data source=" + itemList[1]);
            newConnectionString.Append(";");
            newConnectionString.Append("user id=" + itemList[2]);
            newConnectionString.Append(";");
            newConnectionString.Append("password=" + itemList[3]);
            newConnectionString.Append(";");
            newConnectionString.Append("application name=" + itemList[4]);
            return newConnectionString.ToString();
        }

        public static string GetConfigConnectionString(bool showErrMsg, string path, out string errorMessage)
        {
            string connectionString = string.Empty;
            errorMessage = string.Empty;
            bool isConnectionElement = false;
            // Validation is delegated to DBSettings.ValidateDBSetting; on failure the file is
            // never opened.
            if (!DBSettings.ValidateDBSetting(showErrMsg, path, out errorMessage))
            {
                return errorMessage;
            }

            using (var reader = new XmlTextReader(path))
            {
                // A null XmlResolver stops the reader from fetching external resources, such as a
                // DTD referenced by the file.
                reader.XmlResolver = null;
                string practiceCode = string.Empty;
                while (reader.Read())
                {
                    // This element name is compared case-insensitively. The flag only records that
                    // the element was seen, and the next text node is taken as its content.
                    if (reader.NodeType == XmlNodeType.Element && reader.Name.ToUpper() == "CONNECTIONSTRING")
                    {
                        isConnectionElement = true;
                        continue;
                    }
                    // Only start tags match, because end tags carry no attributes. The decrypted
                    // PracticeCode becomes ApplicationContexts.CustomerCode, which the form later
                    // passes to GetUserIdByCode.
                    if (reader.Name == "Databases" && reader.AttributeCount > 0)
                    {
                        practiceCode = reader.GetAttribute("PracticeCode");
                        if (!string.IsNullOrWhiteSpace(practiceCode))
                        {
                            ApplicationContexts.CustomerCode = EncrypDecrypt.Decrypt(reader.GetAttribute("PracticeCode"), true);
                        }
                        continue;
                    }

                    if (isConnectionElement && reader.NodeType == XmlNodeType.Text)
                    {
                        // Returns at the first text node after the flag, so a Databases element
                        // placed later in the file is never reached and CustomerCode stays
                        // unchanged.
                        return EncrypDecrypt.Decrypt(reader.Value, true);
                    }
                }
            }

            // Reached only when no connection string text exists, and the result is then empty.
            return connectionString;
        }

        #endregion
        #region Method to Check Folder Permission

        /// <summary>
        /// Returns true only when at least one Allow rule that applies to the current user covers
        /// the requested rights and no such Deny rule does. An empty rule set gives false.
        /// </summary>
        internal static bool CheckPermission(FileSystemSecurity security, FileSystemRights permission)
        {
            bool allow = false;
            // Both explicit and inherited rules are included, with identities translated to
            // account names where possible.
            AuthorizationRuleCollection auths =
                security.GetAccessRules(true, true, typeof(System.Security.Principal.NTAccount));
            var principal = new System.Security.Principal.WindowsPrincipal(
                                              System.Security.Principal.WindowsIdentity.GetCurrent());
            foreach (FileSystemAccessRule def in auths)
            {
                // Any shared bit counts: asking for FileSystemRights.Write matches a rule granting
                // only AppendData, since Write includes that bit.
                if ((def.FileSystemRights & permission) != 0)
                {
                    //custom AD domain roles are determined by SID
                    if (def.IdentityReference.Value.StartsWith("S-1-"))
                    {
                        // Identities that could not be translated remain SID strings, so
                        // membership is tested through a SecurityIdentifier instead of by name.
                        System.Security.Principal.SecurityIdentifier sid =
                            new System.Security.Principal.SecurityIdentifier(def.IdentityReference.Value);

                        if (!principal.IsInRole(sid))
                            continue;
                    }
                    else if (!principal.IsInRole(def.IdentityReference.Value))
                        continue;

                    //Windows local machine roles can directly use the role string
                    if (def.AccessControlType == AccessControlType.Deny)
                        return false;
                    else if (def.AccessControlType == AccessControlType.Allow)
                        allow = true;
                }
            }

            // Reached only when no applicable Deny was seen, because a Deny returns false at once
            // even after an Allow has been found.
            return allow;
        }

        #endregion
    }
}
