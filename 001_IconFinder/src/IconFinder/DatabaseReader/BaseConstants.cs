/*
 * Holds string constants: four display names, an application code, and the connection-string
 * keyword Application Name, which Utils checks for and appends.
 */
namespace IconFinder.DatabaseReader
{
    public class BaseConstants
    {
        public const string DortatiaEvolution = "Dortatia Evolution Application";
        public const string MessageTransferService = "Dortatia Message Transfer Service";
        public const string NIRMessageTransferService = "Dortatia NIR Message Transfer Service";
        public const string ScheduleService = "Dortatia Schedule Service";
        public const string ApplicationName = "Application Name";
        public const string ApplicationCode = "MTECLIENT";
    }
}
