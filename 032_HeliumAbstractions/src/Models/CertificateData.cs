/*
 * Plain holder for five string fields describing a certificate and its holder.
 */
namespace Helium.Abstractions.Models
{
    public class CertificateData
    {
        public string UserName { get; set; }
        public string Email { get; set; }
        public string License { get; set; }
        public string Version { get; set; }
        public string ProductId { get; set; }
    }
}
