/*
 * Holds the API host's listening port, SSL and logging flags, and where its certificate comes
 * from.
 */
using Helium.Api.Models.Interfaces.StreamerConfiguration;
using Helium.Api.Models.Types;

namespace Helium.Api.Configuration.Params;

public class Host : IHost
{
    #region Property Implementations

    public int Port { get; set; }
    public bool UseSsl { get; set; }
    public bool DebugMode { get; set; }
    public bool ExtendedLogging { get; set; }
    public CertificateSourceType CertificateSource { get; set; }
    public string CertificatePfxPath { get; set; }
    /// <summary>
    /// ApiConfiguration.HostCertificatePassword treats this as ciphertext and decrypts it on read.
    /// </summary>
    public string CertificatePassword { get; set; }
    public string CertificateThumbprint { get; set; }

    #endregion Property Implementations
}
