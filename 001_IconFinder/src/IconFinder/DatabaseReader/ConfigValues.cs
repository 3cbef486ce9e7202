/*
 * Groups a list of ConfigKeys under the shared ConfigBase fields.
 */
using System.Collections.Generic;

namespace IconFinder.DatabaseReader
{
    public class ConfigValues : ConfigBase
    {
        public List<ConfigKeys> Keys { get; set; }
    }
}
