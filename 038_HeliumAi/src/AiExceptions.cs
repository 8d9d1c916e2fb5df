namespace Helium.Ai;

/// <summary>
/// The provider rejected a request or failed mid-stream.
/// </summary>
public sealed class AiProviderException : Exception
{
    /// <summary>
    /// Initializes a new instance of the <see cref="AiProviderException"/> class.
    /// </summary>
    /// <param name="message">The error message.</param>
    /// <param name="innerException">The underlying exception.</param>
    public AiProviderException(string message, Exception? innerException = null)
        : base(message, innerException)
    {
    }
}

/// <summary>
/// The session could not connect to Helium's MCP endpoint.
/// </summary>
public sealed class AiMcpConnectionException : Exception
{
    /// <summary>
    /// Initializes a new instance of the <see cref="AiMcpConnectionException"/> class.
    /// </summary>
    /// <param name="message">The error message.</param>
    public AiMcpConnectionException(string message)
        : base(message)
    {
    }
}

/// <summary>
/// Raised when a local-CLI session is requested but its executable isn't installed or on the
/// app's PATH.
/// </summary>
public sealed class AiCliNotFoundException : Exception
{
    /// <summary>Gets the name of the missing CLI executable.</summary>
    public string CliName { get; }

    /// <summary>
    /// Initializes a new instance of the <see cref="AiCliNotFoundException"/> class.
    /// </summary>
    /// <param name="cliName">The name of the missing CLI.</param>
    public AiCliNotFoundException(string cliName)
        : base($"{cliName} could not be found. Install it or add it to the PATH.")
    {
        CliName = cliName;
    }
}
