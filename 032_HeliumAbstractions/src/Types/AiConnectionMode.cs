namespace Helium.Abstractions.Types;

/// <summary>
/// How Helium connects to an AI provider.
/// </summary>
public enum AiConnectionMode
{
    /// <summary>
    /// Use an API key (BYOK).
    /// </summary>
    ApiKey = 0,

    /// <summary>
    /// Use the provider's local CLI tool via stdin/stdout.
    /// </summary>
    LocalCli = 1
}
