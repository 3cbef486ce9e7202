/*
 * Defines one shared string constant, named as a cache key for configuration.
 */
namespace IconFinder.DatabaseReader
{
    public class ConfigConstants
    {
        public const string AllConfigCacheKey = "AllConfigKeys";
    }
}
