namespace Helium.Abstractions.Interfaces
{
    // on top of normal logging
    public interface IExtendedLogging
    {
        /// <summary>
        /// The sql statement currently running, kept so it can be logged.
        /// </summary>
        string ActiveSql { get; set; }

        /// <summary>
        /// The address currently being downloaded, kept so it can be logged.
        /// </summary>
        string ActiveUrl { get; set; }

        /// <summary>
        /// Whether the calls of the remote API are written to the log.
        /// </summary>
        bool LogRemoteCalls { get; set; }
    }
}
