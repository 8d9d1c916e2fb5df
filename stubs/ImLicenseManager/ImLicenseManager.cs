// Stand-in for ImLicenseManager.ImLicenseManager of the maker's licence library (not served by any registry).
// It always refuses: IsLicensed is false and no name/email/key triple validates or registers.
using Helium.Abstractions.Interfaces;
using Helium.Abstractions.Models;

namespace ImLicenseManager
{
    public class ImLicenseManager : IImLicenseManager
    {
        public ImLicenseManager(int product)
        {
        }

        public bool IsLicensed => false;

        public CertificateData Certificate { get; set; }

        public bool ValidateData(string name, string email, string license) => false;

        public void RegisterApplication(string name, string email, string license)
        {
        }
    }
}
