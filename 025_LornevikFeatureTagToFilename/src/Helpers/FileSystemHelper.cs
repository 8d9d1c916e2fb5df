/*
 * Path helpers for generated filenames: detecting whether a path already has a drive or share
 * root, and removing characters Windows forbids in folder and file names.
 */
using System.IO;
using System.Text;
using System.Text.RegularExpressions;

namespace Lornevik.Feature.TagToFilename.Helpers
{
    public class FileSystemHelper
    {
        private const string REGEX = @"[A-Z]:\\|\\\\[\w-]+\\[\w-]+\\";

        public static bool HasRootFolder(string template)
        {
            //Return true if the string contains "<character>:\" or "\\Server\Foldername\".
            var match = Regex.Match(template, REGEX, RegexOptions.IgnoreCase);
            if (match.Success) return true;

            return false;
        }

        /// <summary>
        /// Keeps the first backslash-separated segment as it is, so a drive colon survives. Every
        /// later segment is rebuilt as a backslash plus the segment, with / | ? * &lt; &gt; : and
        /// double quotes removed. Example: "C:\a:b\c?.mp3" becomes "C:\ab\c.mp3".
        /// </summary>
        public static string GetAllowedFilename(string filename)
        {
            var splitChars = new[] { '\\' };

            var split = filename.Split(splitChars);

            var sb = new StringBuilder(split[0]);
            for (var i = 1; i < split.Length; i++)
            {
                var folder = Regex.Replace(split[i], @"[\/|?*<>:""]", "");

                var foldername = Path.Combine("\\", folder);

                sb.Append(foldername);
            }

            return sb.ToString();
        }
    }

}
