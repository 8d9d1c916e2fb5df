/*
 * Reports whether the application is licensed and holds its certificate. Also validates or
 * registers a name, email and license.
 */
using Helium.Abstractions.Models;

using Neon.Api.Pcl.Models;

namespace Helium.Abstractions.Interfaces
{
    public interface IImLicenseManager
    {
        bool IsLicensed { get; }
        CertificateData Certificate { get; set; }
        bool ValidateData(string name, string email, string license);
        void RegisterApplication(string name, string email, string license);
    }
}
