/*
 * Declares the server's runtime configuration: logging switches, host port, SSL and certificate
 * settings, the application, web, image cache, BASS and LAME paths, and path redirects.
 */
using Helium.Api.Models.Types;

namespace Helium.Api.Models.Interfaces.StreamerConfiguration;

public interface IApiConfiguration
{
    bool ExtendedLogging { get; }

    // Host
    bool DebugMode { get; }
    int HostPort { get; set; }
    bool HostUseSsl { get; set; }
    /// <summary>
    /// Which of the PFX path, password or thumbprint apply depends on this source, as described on
    /// the matching IHost properties.
    /// </summary>
    CertificateSourceType HostCertificateSource { get; set; }
    string HostCertificatePfxPath { get; set; }
    string HostCertificatePassword { get; set; }
    string HostCertificateThumbprint { get; set; }

    string ApplicationRootPath { get; }
    string ApplicationBinPath { get; set; }
    string WwwPath { get; }
    string ImageCacheRootPath { get; }
    string BassBinariesRootPath { get; }
    string LameExePath { get; }

    Dictionary<string, string> PathRedirects { get; set; }
}
