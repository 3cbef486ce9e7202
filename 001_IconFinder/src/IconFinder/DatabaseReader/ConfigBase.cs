/*
 * Plain mutable property set with no logic; ConfigKeys and ConfigValues inherit these fields, so
 * every instance carries them.
 */
namespace IconFinder.DatabaseReader
{
    public class ConfigBase
    {
        public string AppBuildVersion { get; set; }

        public string AppType { get; set; }

        public long ConfigId { get; set; }

        public long CustomerId { get; set; }

        public string ModuleName { get; set; }

        public string SubModuleName { get; set; }
    }
}
