/*
 * Makes a string usable as a file name by swapping each character the platform forbids for a
 * replacement, either through a regex character class or through a loop that also covers forbidden
 * path characters.
 */
using System.IO;
using System.Text.RegularExpressions;

namespace ZalreLia.Abstractions.Helpers
{
    public static class FileSystemHelper
    {
        public static string ReplaceIllegalChars(string filename)
        {
            // Regex.Escape keeps a backslash literal inside the character class.
            var illegalInFileName = new Regex($@"[{Regex.Escape(new string(Path.GetInvalidFileNameChars()))}]",
                RegexOptions.Compiled | RegexOptions.Singleline | RegexOptions.CultureInvariant);

            return illegalInFileName.Replace(filename, "_");
        }

        public static string ReplaceIllegalCharacters(string filename, char replaceChar = '_')
        {
            var illegalCharacters = new string(Path.GetInvalidFileNameChars()) + new string(Path.GetInvalidPathChars());
            foreach (var illegalCharacter in illegalCharacters) filename = filename.Replace(illegalCharacter, replaceChar);

            return filename;
        }
    }
}
