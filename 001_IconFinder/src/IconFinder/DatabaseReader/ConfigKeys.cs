/*
 * Holds one configuration key and its value, with child keys of the same type forming a tree.
 */
using System.Collections.Generic;

namespace IconFinder.DatabaseReader
{
    public class ConfigKeys : ConfigBase
    {
        /// <summary>
        /// Null until assigned.
        /// </summary>
        public List<ConfigKeys> ChildKeys { get; set; }

        public string ConfigKey { get; set; }

        public long ConfigKeyId { get; set; }

        public string ConfigValue { get; set; }

        public int  IsEncrypted { get; set; }

        public long ParentConfigKeyId { get; set; }
        
    }
}
