/*
 * Mutable IExtendedLogging implementation. It holds strings for the active URL, SQL and filter,
 * and one flag per logging area: genres, database updates, the artist updater, adding to the
 * database, SQL statements and remote calls.
 */
using Helium.Abstractions.Interfaces;

namespace Helium.Api.Models.V4.Types
{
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
