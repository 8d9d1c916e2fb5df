using Helium.Api.Models.Types;

namespace Helium.Api.Models.Interfaces.StreamerConfiguration;

/// <summary>
///     Provides details on the Helium Streamer server.
/// </summary>
public interface IHost
{
    /// <summary>
    ///     Gets or sets the port the server should listen on.
    /// </summary>
    int Port { get; set; }

    /// <summary>
    ///     Gets or sets whether HTTPS should be used.
    /// </summary>
    bool UseSsl { get; set; }

    /// <summary>
    ///     Gets or sets whether debug mode should be enabled (more detailed error handling).
    /// </summary>
    bool DebugMode { get; set; }

    /// <summary>
    ///     Gets or sets whether extended logging mode should be enabled.
    /// </summary>
    bool ExtendedLogging { get; set; }

    /// <summary>Gets or sets how the server's TLS certificate should be sourced.</summary>
    CertificateSourceType CertificateSource { get; set; }

    /// <summary>Gets or sets the PFX file path used when CertificateSource == Pfx.</summary>
    string? CertificatePfxPath { get; set; }

    /// <summary>Gets or sets the PFX password used when CertificateSource == Pfx.</summary>
    string? CertificatePassword { get; set; }

    /// <summary>Gets or sets the cert thumbprint used when CertificateSource == CertStore.</summary>
    string? CertificateThumbprint { get; set; }
}
