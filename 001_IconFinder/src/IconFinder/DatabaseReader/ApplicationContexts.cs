/*
 * Holds process-wide static values; strings stay null and CustomerId zero until some caller
 * assigns them.
 */
namespace IconFinder.DatabaseReader
{
    public static class ApplicationContexts
    {
        public static string AppBuildVersion { get; set; }

        public static string CustomerCode { get; set; }

        public static long CustomerId { get; set; }

        public static string MachineName { get; set; }

        public static string SessionToken { get; set; }
    }
}
