/*
 * Reports the program's version from the file version of the entry assembly: as a four-part
 * string, and through GetVersion as a three-part response that also names the product scope.
 */
using System.Diagnostics;
using System.Reflection;
using Helium.Api.Common.Controllers.v4;
using Helium.Api.Models.Interfaces;
using Helium.Api.Utils;
using ImLicenseManager;

namespace Helium.Api.Common
{
    public class StreamerVersionHelper : IStreamerVersionHelper
    {
        public string         VersionString => $"{Version.FileMajorPart}.{Version.FileMinorPart}.{Version.FileBuildPart}.{Version.FilePrivatePart}";

        /// <summary>
        /// Re-reads the file version on every access. GetEntryAssembly can return null when there
        /// is no managed entry point, and the finally block then falls back to this assembly; an
        /// exception from the call would still propagate.
        /// </summary>
        public FileVersionInfo Version     {
            get
            {
                Assembly entryAssembly = null;

                try
                {
                    entryAssembly = Assembly.GetEntryAssembly();
                }
                finally
                {
                    entryAssembly ??= Assembly.GetExecutingAssembly();
                }

                return FileVersionInfo.GetVersionInfo(entryAssembly.Location);
            }
        }

        public VersionResponse GetVersion()
        {
            var ver = Version;

            var ret = new VersionResponse
            {
                Major  = ver.FileMajorPart,
                Minor  = ver.FileMinorPart,
                Build  = ver.FileBuildPart,
                ValueString = $"{ver.FileMajorPart}.{ver.FileMinorPart}.{ver.FileBuildPart}",
                Product = ApiGlobals.ProductScope == ProductScope.Remote ? "Remote" : "Streamer"
            };
            
            
            ImLicenseManager.ImLicenseManager manager = new(PackageId.Streamer);
            
            if (manager.IsLicensed)
            {
                manager.Certificate = new ImLicenseManager.ImLicenseManager(PackageId.Streamer).Certificate;
            }
            
            return ret;
        }
    }
}
