/*
 * Groups the application's path settings as plain string properties, each null until assigned.
 */
namespace Helium.App.Classes.WSConfig;

public class ApplicationPaths
{
   public string WwwPath { get; set; }
   public string AppRootPath { get; set; }
   public string BassBinRootPath { get; set; }
   public string LameExePath { get; set; }
   public string CliConvPath { get; set; }
   public string ImageCacheRootPath { get; set; }
}
