/*
 * Declares settable application paths: web root, app root and bin, BASS binaries, LAME executable
 * and image cache.
 */
namespace Helium.Api.Models.Interfaces.StreamerConfiguration;

public interface IApplicationPaths
{
    string WwwPath { get; set; }
    string AppRootPath { get; set; }
    string AppBinPath { get; set; }
    string BassBinRootPath { get; set; }
    string LameExePath { get; set; }
    string ImageCacheRootPath { get; set; }
}
