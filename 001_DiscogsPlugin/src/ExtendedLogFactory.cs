/*
 * Returns a fresh logging-options object whose flags select which areas to log and whose strings
 * hold the active URL, SQL and filter.
 */
using Helium.Abstractions.Interfaces;

namespace DiscogsPlugin
{
    public static class ExtendedLogFactory
    {
        public static IExtendedLogging GetExtendedLogging()
        {
            // Each call builds a separate instance, so changes made by one caller are not seen by
            // another.
            return new ExtendedLogging();
        }
    }

    public class ExtendedLogging : IExtendedLogging
    {
        public string ActiveUrl { get; set; }
        public string ActiveSql { get; set; }
        public bool LogGenres { get; set; }
        public bool LogUpdateDatabase { get; set; }
        public bool LogArtistUpdater { get; set; }
        public bool LogAddToDatabase { get; set; }
        public bool LogSqlStatements { get; set; }
        public bool LogRemoteCalls { get; set; }
        public string ActiveMeFilter { get; set; }
    }
}
