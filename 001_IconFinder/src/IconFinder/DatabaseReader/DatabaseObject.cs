/*
 * Plain data holder pairing a config key and value with a DatabaseType; it validates nothing.
 */
namespace IconFinder.DatabaseReader
{
    public class DatabaseObject
    {
        public string ConfigKey { get; set; }

        public string ConfigValue { get; set; }

        public string DisplayName { get; set; }

        public bool Primary { get; set; }

        public DatabaseType Type { get; set; }
    }
}
