/*
 * Defines long error codes for config, settings-file, decryption and naming failures; the eight
 * values are unique and fill 832001 to 832008.
 */
namespace IconFinder.DatabaseReader
{
    public class ErrorConstants
    {
        /// <summary>
        /// Ordered by name, not by value.
        /// </summary>
        public const long ConfigClientException = 832005L;
        public const long ConfigKeyError = 832001L;
        public const long ConfigManagerException = 832006L;
        public const long ConfigValueError = 832002L;
        public const long DBSettingsFileNotFound = 832007L;
        public const long DecryptError = 832008L;
        public const long ModuleNameError = 832003L;
        public const long SubModuleNameError = 832004L;
    }
}
