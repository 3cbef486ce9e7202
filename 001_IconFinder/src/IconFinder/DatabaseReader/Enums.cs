/*
 * ConfigType and DatabaseType take default values counting from zero, so DataBases is 0 and Master
 * is 6.
 */
namespace IconFinder.DatabaseReader
{
    #region Public Enums

    public enum ConfigType
    {
        DataBases,
        Reports,
        WebAPIs
    }
    public enum DatabaseType
    {
        Production,
        Training,
        Archive,
        Instrumentation,
        AlwaysOnSecondaryDatabase,
        Other,
        Master
    }
    #endregion
}
