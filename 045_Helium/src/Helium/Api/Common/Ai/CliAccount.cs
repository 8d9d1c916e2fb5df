namespace Helium.Api.Common.Ai;

/// <summary>
/// The operating system account Streamer is running as - which, for a CLI run from a shell or service, is
/// the account its CLI logins are keyed to.
/// </summary>
public static class CliAccount
{
    /// <summary>
    /// The account, as <c>DOMAIN\user</c> where there is one.
    /// </summary>
    public static string Current =>
        string.IsNullOrEmpty(Environment.UserDomainName) ? Environment.UserName : Environment.UserDomainName + '\\' + Environment.UserName;

    /// <summary>
    /// Names the account alongside an auth failure, which on its own ("not logged in") leaves the operator
    /// checking the wrong profile.
    /// </summary>
    /// <param name="message">The CLI's own error - unchanged unless it looks like an auth failure.</param>
    /// <param name="account">The account Streamer ran as; null to use <see cref="Current"/>.</param>
    public static string Explain(string message, string? account = null)
    {
        // Any other message comes back unchanged, so this is safe to apply to every CLI error.
        if (!IsLoginError(message))
            return message;

        // An empty domain yields just the user name, without a leading backslash.
        return $"{message} The command-line tool runs as the Streamer account \"{account ?? Current}\" and must be signed in as that account. "
            + "If Streamer runs as a Windows service, set the service's Log On account to the user who signed in, or use an API key.";
    }

    /// <summary>
    /// Whether <paramref name="message"/> looks like a CLI sign-in failure.
    /// </summary>
    private static bool IsLoginError(string message) =>
        message.Contains("not logged in", StringComparison.OrdinalIgnoreCase)
        || message.Contains("/login", StringComparison.OrdinalIgnoreCase)
        || message.Contains("codex login", StringComparison.OrdinalIgnoreCase)
        || message.Contains("not authenticated", StringComparison.OrdinalIgnoreCase);
}
