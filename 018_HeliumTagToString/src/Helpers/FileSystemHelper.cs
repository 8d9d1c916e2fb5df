/*
 * Helps turn a generated path into one the file system accepts. One check tells whether a path
 * already contains a root, and the other cleans each folder and file name while keeping the
 * backslash layout. TagToString.ApplyFilenameTemplate uses both.
 */
using System.IO;
using System.Text;
using System.Text.RegularExpressions;

namespace Helium.TagToString.Helpers
{
    public class FileSystemHelper
    {
        /// <summary>
        /// Matches a drive root such as "C:\" or a share root such as "\\server\share\". The match
        /// is not anchored, so it can hit anywhere in the string.
        /// </summary>
        private const string REGEX = @"[A-Z]:\\|\\\\[\w-]+\\[\w-]+\\";

        public static bool HasRootFolder(string template)
        {
            Match m = Regex.Match(template, REGEX, RegexOptions.IgnoreCase);
            if (m.Success)
                return true;

            return false;
        }

        public static string GetAllowedFilename(string filename)
        {
			// The path is split on backslashes, and the first segment is copied unchanged, which
			// keeps a drive's colon. Each later segment loses the characters / | ? * < > : " and
			// any trailing periods, then is re-added after a backslash. For example,
			// "C:\Music\AC/DC: Live." becomes "C:\Music\ACDC Live".
			var filenameParts = filename.Split('\\');

            var sb = new StringBuilder(filenameParts[0]);

            for (int i = 1; i < filenameParts.Length; i++)
            {
                var filenamePartToSanitize = filenameParts[i];

                //Replace all forbidden filename chars

                string sanitizedFilename = Regex.Replace(filenamePartToSanitize,
                                                         @"[\/|?*<>:""]",
                                                         "");

                //Trim off periods at the end

                while (sanitizedFilename.EndsWith("."))
                    sanitizedFilename = sanitizedFilename.Substring(0, sanitizedFilename.Length - 1);

                //Recombine the filename Path with proper delimiters
                string newFilenamePart = Path.Combine("\\", sanitizedFilename);
                sb.Append(newFilenamePart);
            }

            return sb.ToString();
        }
    }
}
