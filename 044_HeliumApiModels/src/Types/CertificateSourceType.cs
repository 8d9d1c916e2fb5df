namespace Helium.Api.Models.Types
{
    /// <summary>
    /// Where the host's TLS certificate comes from; the default is a self-signed certificate kept
    /// beside the configuration file.
    /// </summary>
    public enum CertificateSourceType
    {
        SelfSigned,
        PfxFile,
        CertificateStore
    }
}
