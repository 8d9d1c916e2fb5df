namespace Helium.Abstractions.Interfaces
{
    /// <summary>
    /// In order for all the logging classes to implement the needed
    /// parameters.
    /// </summary>
    public interface IExtendedLogging
    {
        /// <summary>
        /// The SQL text currently running. Implementers must allow it to be set.
        /// </summary>
        string ActiveSql { get; set; }
    }
}
