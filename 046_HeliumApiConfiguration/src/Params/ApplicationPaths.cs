/*
 * Holds the application's directory settings and derives the web content path from the root when
 * none is set.
 */
using System.IO;
using Helium.Api.Models.Interfaces.StreamerConfiguration;

namespace Helium.Api.Configuration.Params;

public class ApplicationPaths : IApplicationPaths
{
    #region Properties Implementations

    private string _wwwPath = string.Empty;
    public string WwwPath {
        get {
            // A null or empty override yields AppRootPath plus "www"; for example, "/opt/app"
            // gives "/opt/app/www".
            return string.IsNullOrEmpty(_wwwPath) ? Path.Combine(AppRootPath, "www") : _wwwPath;
        }
        set {
            _wwwPath = value;
        }
    }
    public string AppRootPath { get; set; }
    public string AppBinPath { get; set; }
    public string BassBinRootPath { get; set; }
    public string LameExePath { get; set; }
    public string ImageCacheRootPath { get; set; }

    #endregion 

}
