/*
 * Finds file system locations for the application and normalizes path endings. The bin folder
 * comes from the web request context when one exists, and otherwise from the folder of the
 * executing assembly. The data folder is built under the machine-wide common application data
 * directory and ends with KeyMaster.Application.Name.
 */
using System;
using System.Linq;
using System.Reflection;
using System.IO;
using System.Web;

namespace Streamer.Utils.Helpers
{
    public class FileSystemHelper
    {
        public static string GetApplicationBinPath()
        {
            // HttpContext.Current is non-null only while code runs inside a web request, so the
            // same call gives the site's bin folder there and the assembly folder elsewhere.
            string result = HttpContext.Current != null ? GetWebAppBinPath() : GetAssemblyPath();
            return result;
        }

        public static string GetAppDataFolder()
        {
            string commonApplicationData = Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData);
            return System.IO.Path.Combine(commonApplicationData, "Example Company", KeyMaster.Application.Name);
        }

        public static string EnsureTrailingPathSeparator(string path)
        {
            string backSep = Path.DirectorySeparatorChar.ToString();
            string forwardSep = Path.AltDirectorySeparatorChar.ToString();

            // Trailing whitespace is trimmed first, so "C:\\data \\ " keeps its separator and
            // returns "C:\\data \\".
            path = path.TrimEnd();
            if (path.EndsWith(backSep) || path.EndsWith(forwardSep))
                return path;
            else if (path.Contains(forwardSep))
                return path + forwardSep;
            else
                return path + backSep;
        }

        private static string GetWebAppBinPath()
        {
            return HttpContext.Current.Server.MapPath("~/bin");
        }

        private static string GetAssemblyPath()
        {
            Assembly executingAssembly = Assembly.GetExecutingAssembly();
            // CodeBase is a file URI, so it goes through Uri.LocalPath to turn it into a plain
            // local path before the directory is taken.
            Uri codeBaseUri = new Uri(executingAssembly.CodeBase);
            return Path.GetDirectoryName(codeBaseUri.LocalPath);
        }
    }
}
