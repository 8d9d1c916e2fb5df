namespace Helium.FilenameToTag;

public static class StringToTagFilenameResolver
{
    /// <summary>
    /// Strips filename.
    /// </summary>
    /// <param name="filename">The filename.</param>
    /// <param name="settings">The settings.</param>
    /// <returns>System.String.</returns>
    public static string StripFilename(string filename, StringToTagSettings settings)
    {
        string strippedDataString = filename;

        try
        {
            // Custom mode keeps the whole input, extension included; the other modes drop the
            // extension first so it can never take part in the remove lists or the templates.
            if (settings.ParseMode != ParseMode.Custom)
                strippedDataString = StripExtension(filename, settings);

            // Order matters: the start list runs before the anywhere list, so a removal from the
            // middle can't create a new prefix that then gets stripped.
            strippedDataString = ApplyRemoveStartList(strippedDataString, settings);
            strippedDataString = ApplyRemoveList(strippedDataString, settings);
            // The end list runs last, after the middle removals, so a suffix exposed by them is
            // still caught.
            strippedDataString = ApplyRemoveEndList(strippedDataString, settings);


            // String replacement
            foreach (ReplacementItem item in settings.ReplaceList)
                strippedDataString = strippedDataString.Replace(item.OriginalString, item.ReplacementString);


            // Misc
            strippedDataString = strippedDataString.Replace('–', '-').Replace('—', '-'); // Replace any funky dash with plain old hyphen

            // Applied unless parsing the full path. This method isn't great at it
            // because it can't properly decide which bracket is missing when multiple
            // exist.
            strippedDataString = settings.ParseMode != ParseMode.FullPath ? InternalFixMissingClosingChars(strippedDataString) : strippedDataString;

            // Dash folding happens after the replace list, so a replacement that adds an en or em
            // dash still ends up as a plain hyphen.
            return strippedDataString;
        }
        catch // If something horrible happens in here, the fallback value will at least prevent the program from crashing
        {
            // On any exception the raw input comes back, extension included, not a half-cleaned
            // string.
            return filename;
        }
    }


    /// <summary>
    /// Strips the extension.
    /// </summary>
    /// <param name="str">The string.</param>
    /// <param name="settings">The settings.</param>
    /// <returns>System.String.</returns>
    private static string StripExtension(string str, StringToTagSettings settings)
    {
        // In full path mode the directory is kept and joined with a backslash. For
        // "C:\music\a.mp3" this gives "C:\music\a". A path with no directory gives a null
        // directory name, so the result starts with "\".
        return settings.ParseMode == ParseMode.FullPath
            ? Path.GetDirectoryName(str) + "\\" + Path.GetFileNameWithoutExtension(str)
            : Path.GetFileNameWithoutExtension(str);
    }

    /// <summary>
    /// Removes start strings, if present.
    /// </summary>
    /// <param name="data">The data.</param>
    /// <param name="settings">The settings.</param>
    /// <returns>System.String.</returns>
    private static string ApplyRemoveStartList(string data, StringToTagSettings settings)
    {
        if (data == null)
            return string.Empty;

        string s = data; // output

        // Each entry is tried once, in list order, against the string as left by the entries
        // before it. A prefix that reappears after a removal is only stripped again if a later
        // entry matches it.
        foreach (string str in settings.RemoveStartList)
        {
            // Remove from the beginning of our string it is a match
            if (s.StartsWith(str, StringComparison.OrdinalIgnoreCase))
                s = s.Remove(0, str.Length);
        }

        return s;
    }

    /// <summary>
    /// Applies the remove list.
    /// </summary>
    /// <param name="data">The data.</param>
    /// <param name="settings">The settings.</param>
    /// <returns>System.String.</returns>
    private static string ApplyRemoveList(string data, StringToTagSettings settings)
    {
        string s = data; // output

        foreach (string str in settings.RemoveList)
        {
            // An empty entry would match at index 0 forever, because removing zero characters
            // changes nothing. Entries must therefore be non-empty.
            int pos = s.IndexOf(str, StringComparison.OrdinalIgnoreCase); // Find start of matching string (case insensitive)
            while (pos > -1) // Loop until .IndexOf returns -1 instead of a location (meaning no more matching strings)
            {
                // Searching again from the start catches matches formed by the removal itself.
                // Removing "ab" from "aabb" leaves "ab", which is then removed too.
                s = s.Remove(pos, str.Length); // Remove match
                pos = s.IndexOf(str, StringComparison.OrdinalIgnoreCase); // Find start of matching string (case insensitive)
            }
        }

        return s;
    }

    private static string ApplyRemoveEndList(string data, StringToTagSettings settings)
    {
        string s = data; // output

        // The match here is culture-sensitive, while the start and anywhere lists use ordinal
        // matching. Each entry is tried once, in list order.
        foreach (string str in settings.RemoveEndList)
        {
            // Remove from the end of our string it is a match
            if (s.EndsWith(str, StringComparison.CurrentCultureIgnoreCase))
                s = s.Remove(s.Length - str.Length);
        }

        return s;
    }

    private static string InternalFixMissingClosingChars(string filename)
    {
        string returnStr = filename; // output

        Dictionary<char, char> brackets = new()
        {
            { '(', ')' },
            { '[', ']' },
            { '{', '}' }
        };

        // If we have an opening, but not a closing, add it on the end
        foreach (char openingChar in brackets.Keys)
        {
            char closingChar = brackets[openingChar];
            // Only the last opening bracket of each kind is checked for a closing one after it,
            // not whether the brackets are balanced. Brackets are appended in the order ( [ {, so
            // "(a [b" becomes "(a
            // [b)]".
            if (returnStr.LastIndexOf(openingChar) > returnStr.LastIndexOf(closingChar))
                returnStr += $"{closingChar}";
        }

        return returnStr;
    }
}
