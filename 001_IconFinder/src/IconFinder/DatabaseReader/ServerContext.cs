/*
 * Keeps process-wide static state for server code: ids, session values and several connection
 * strings. Nothing synchronizes access, so any assignment replaces the value for every reader.
 */
using System;

namespace IconFinder.DatabaseReader
{
    public static class ServerContext
    {
        public static long ComputerId { get; set; }
        public static long ConfigDataBaseUserId { get; set; }
        public static string ConfigManagerConnectionString { get; set; }
        public static string ConnectionString { get; set; }
        public static long CustomerId { get; set; }
        public static string InstrumentationConnectionString { get; set; }
        public static long LocationId { get; set; }
        public static string ReportStorageConnectionString { get; set; }
        public static string SecondaryReadableConnectionString { get; set; }
        /// <summary>
        /// Unassigned, this reads as DateTime.MinValue, not the current time.
        /// </summary>
        public static DateTime SessionLoggedTime { get; set; }
        public static string SessionToken { get; set; }
        public static long UserId { get; set; }
    }
}
