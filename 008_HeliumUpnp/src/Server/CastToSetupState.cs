namespace Helium.Upnp.Server;

/// <summary>
/// Whether casting to a TV is currently possible, which is what the
/// Cast to TV button state mirrors.
/// </summary>
public enum CastToSetupState
{
    /// <summary>At least one AVTransport renderer is available to drive.</summary>
    Ready,

    /// <summary>A casting session is currently in progress.</summary>
    ReadyCastingInProgress,

    /// <summary>No renderer is available — Cast to TV is effectively off until one is.</summary>
    NotConfigured,

    /// <summary>The internal server's port is already in use by another process.</summary>
    PortInUse,
}
