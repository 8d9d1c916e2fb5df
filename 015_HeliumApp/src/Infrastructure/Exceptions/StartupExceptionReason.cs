namespace Helium.App.Infrastructure.Exceptions;

/// <summary>
/// Reasons startup can stop; Unknown is zero, so an unset reason reads as Unknown.
/// </summary>
public enum StartupExceptionReason
{
    Unknown,
    MissingFiles,
    InstanceAlreadyOpen,
    CloseInvoked,
    DatabaseConnectionLost,
    LoadLanguageFailed,
    BetaExpired,
    CancelLogin
}
