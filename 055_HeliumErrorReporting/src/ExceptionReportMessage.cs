namespace Helium.ErrorReporting;

/// <summary>
///     An exception used to report plain log messages through the same pipeline as exceptions,
///     without having an actual <see cref="Exception" /> instance available.
/// </summary>
public sealed class ExceptionReportMessage : Exception
{
    /// <summary>
    ///     Initializes a new instance of the <see cref="ExceptionReportMessage" /> class.
    /// </summary>
    /// <param name="message">The free-form message text.</param>
    /// <param name="severity">The severity attached to this message.</param>
    public ExceptionReportMessage(string message, ExceptionReportSeverity severity)
        : base(message)
    {
        // The severity is carried on the instance; the fingerprint and the stored entity do not
        // use it.
        Severity = severity;
    }

    /// <summary>
    ///     Gets the severity attached to this message.
    /// </summary>
    public ExceptionReportSeverity Severity { get; }
}
