/*
 * Adds case-insensitive replacement of every match within a string.
 */
namespace Helium.Dal.Core.Helpers;

public static class StringExtensions
{
    public static string ReplaceInsensitive(this string str, string from, string to)
    {
        // from is a regex pattern, not literal text.
        str = System.Text.RegularExpressions.Regex.Replace(str, from, to, System.Text.RegularExpressions.RegexOptions.IgnoreCase);
        return str;
    }
}
