/*
 * Checks ConfigClient lookups against a config list stored straight in Caching, so no database is
 * touched. Key, module and submodule names match regardless of case and surrounding spaces,
 * flagged values come back decrypted, child keys are gathered under their parent, blank names give
 * separate codes, and Transform turns database keys into DatabaseObject items. The Collection
 * attribute groups these tests with the other ConfigClient tests so they do not run in parallel
 * over the same static cache.
 */
using System.Collections.Generic;
using System.Linq;
using IconFinder.DatabaseReader;
using Xunit;

namespace IconFinder.Tests
{
    [Collection("ConfigClient")]
    public class ConfigClientTests
    {
        /// <summary>
        /// Builds one key row. In these tests a parentId of 0 marks a top-level key, and an
        /// isEncrypted of 1 marks a value that GetValue must return decrypted.
        /// </summary>
        static ConfigKeys Key(long id, string name, string value, long parentId = 0, int isEncrypted = 0)
        {
            return new ConfigKeys { ConfigKeyId = id, ConfigKey = name, ConfigValue = value, ParentConfigKeyId = parentId, IsEncrypted = isEncrypted };
        }

        /// <summary>
        /// Stores under AllConfigCacheKey a single REPORTS/NA module holding only the given keys,
        /// which the lookups below then read.
        /// </summary>
        static void CacheAllConfigKeys(params ConfigKeys[] keys)
        {
            Caching.AddCache(ConfigConstants.AllConfigCacheKey, new List<ConfigValues> { new ConfigValues { ModuleName = "REPORTS", SubModuleName = "NA", Keys = keys.ToList() } });
        }

        [Fact]
        public void GetValue_ReadsTheCachedKeyDecryptingFlaggedValues()
        {
            // SERVER is stored encrypted with its flag set, and TIMEOUT is stored as plain text.
            CacheAllConfigKeys(Key(1, "SERVER", EncrypDecrypt.Encrypt("reports01", true), isEncrypted: 1), Key(2, "TIMEOUT", "30"));
            string value;
            int number;

            // The key name is padded and both module names are lower case, yet the lookup returns
            // 0 and the decrypted text.
            Assert.Equal(0, ConfigClient.GetValue(" server ", out value, "reports", "na"));
            Assert.Equal("reports01", value);
            // The int overload parses the stored text, so "30" becomes 30.
            Assert.Equal(0, ConfigClient.GetValue("timeout", "Reports", "NA", out number));
            Assert.Equal(30, number);
            // An absent key still returns 0, with an empty string rather than null.
            Assert.Equal(0, ConfigClient.GetValue("MISSING", out value, "REPORTS", "NA"));
            Assert.Equal(string.Empty, value);
        }

        [Fact]
        public void GetValue_ReturnsTheKeyWithItsChildKeys()
        {
            // The key tree is SERVER(1), then PORT(2, parent 1), then SCHEME(3, parent 2);
            // OTHER(4) is a separate top-level key.
            CacheAllConfigKeys(Key(1, "SERVER", EncrypDecrypt.Encrypt("reports01", true), isEncrypted: 1), Key(2, "PORT", "8080", 1), Key(3, "SCHEME", "https", 2), Key(4, "OTHER", "x"));
            ConfigValues config;

            Assert.Equal(0, ConfigClient.GetValue("server", " reports", "na ", out config));
            // The result lists SERVER and its direct child PORT, but neither OTHER nor SCHEME at
            // the top; SCHEME appears nested in PORT's ChildKeys.
            Assert.Equal(new[] { "SERVER", "PORT" }, config.Keys.Select(k => k.ConfigKey));
            Assert.Equal("reports01", config.Keys[0].ConfigValue);
            Assert.Equal("SCHEME", config.Keys[1].ChildKeys.Single().ConfigKey);
            // Repeating the lookup must again give the plain text, not a second decryption of it.
            Assert.Equal(0, ConfigClient.GetValue("SERVER", "REPORTS", "NA", out config));
            Assert.Equal("reports01", config.Keys[0].ConfigValue);
        }

        [Fact]
        public void BlankNamesReturnTheirCodes()
        {
            string value;
            int number;
            ConfigValues config;
            IList<ConfigValues> configList;

            // Each blank or null name gives its own code: 832001 for the key, 832003 for the
            // module and 832004 for the submodule, and whitespace counts as blank.
            Assert.Equal(832001, ConfigClient.GetValue(" ", out value, "REPORTS", "NA"));
            Assert.Equal(832003, ConfigClient.GetValue("KEY", out value, "", "NA"));
            Assert.Equal(832004, ConfigClient.GetValue("KEY", out value, "REPORTS", null));
            // The int, ConfigValues and list overloads use the same codes; GetValues takes no key
            // name, so only the module and submodule codes apply to it.
            Assert.Equal(832001, ConfigClient.GetValue(null, "REPORTS", "NA", out number));
            Assert.Equal(832003, ConfigClient.GetValue("KEY", " ", "NA", out config));
            Assert.Equal(832004, ConfigClient.GetValue("KEY", "REPORTS", "", out config));
            Assert.Equal(832003, ConfigClient.GetValues("", "NA", out configList));
            Assert.Equal(832004, ConfigClient.GetValues("DATABASES", " ", out configList));
        }

        [Fact]
        public void Transform_TurnsDatabaseKeysIntoDatabaseObjects()
        {
            // LIVE has three child keys that set its display name, type and primary flag. OLD has
            // none, so defaults apply, and the two keys ending in DATABASE must be left out.
            var config = new ConfigValues
            {
                Keys = new List<ConfigKeys>
                {
                    Key(1, "LIVE", "live-connection"), Key(2, "DISPLAYNAME", "Live data", 1), Key(3, "TYPE", "Production", 1), Key(4, "PRIMARY", "0", 1),
                    Key(5, "OLD", "old-connection"),
                    Key(6, "INSTRUMENTATIONDATABASE", "x"), Key(7, "SECONDARYREADABLEDATABASE", "y")
                }
            };
            object result;

            Assert.Equal(0, ConfigClient.Transform(config, ConfigType.DataBases, out result));
            var databases = ((IList<DatabaseObject>)result).Where(d => d.ConfigKey == "LIVE" || d.ConfigKey == "OLD").ToList();
            Assert.Equal(2, databases.Count);
            // Child values map onto fields: TYPE "Production" gives DatabaseType.Production, and
            // PRIMARY "0" gives false.
            Assert.Equal(new object[] { "live-connection", "Live data", DatabaseType.Production, false }, new object[] { databases[0].ConfigValue, databases[0].DisplayName, databases[0].Type, databases[0].Primary });
            // With no children, DisplayName falls back to the key name and Type falls back to
            // DatabaseType.Other.
            Assert.Equal(new object[] { "old-connection", "OLD", DatabaseType.Other, false }, new object[] { databases[1].ConfigValue, databases[1].DisplayName, databases[1].Type, databases[1].Primary });
            Assert.DoesNotContain((IList<DatabaseObject>)result, d => d.ConfigKey.EndsWith("DATABASE"));

            // For ConfigType.Reports the call still returns 0 but sets result to null.
            Assert.Equal(0, ConfigClient.Transform(config, ConfigType.Reports, out result));
            Assert.Null(result);
        }
    }
}
