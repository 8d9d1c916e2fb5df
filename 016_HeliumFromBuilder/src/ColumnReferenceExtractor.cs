using System.Text.RegularExpressions;

namespace Helium.FromBuilder;

public static partial class ColumnReferenceExtractor
{
    /// <summary>
    /// Returns each distinct table.column reference in the input, compared case-insensitively; the
    /// first spelling seen is kept. Quoted text is not skipped here, so literals like 'a.b' also
    /// match. Empty input gives an empty list.
    /// </summary>
    public static List<string> ExtractReferences(string input)
    {
        // 1) Find every match of table.column
        var matches = TableDotColumnPattern().Matches(input);

        // 2) Collect them in a case-insensitive no-duplicates set
        var tables = new HashSet<string>(StringComparer.OrdinalIgnoreCase);

        // A name like "a.b.c" yields only "a.b", since matches don't overlap and "c" alone has no
        // dot.
        foreach (Match m in matches)
        {
            string tableName = m.Groups[1].Value;
            
            string col = m.Groups[2].Value;
            // Build "tblalbums.album_id" exactly as it appeared
            string combo = tableName + "." + col;
            tables.Add(combo);
        }

        // 3) Return as a list
        return tables.ToList();
    }

    // Source generated Regex: ([A-Za-z0-9_]+)\.([A-Za-z0-9_]+)
    // More info: https://devblogs.microsoft.com/dotnet/performance-improvements-in-net-7/#regular-expression-source-generator
    [GeneratedRegex(@"([A-Za-z0-9_]+)\.([A-Za-z0-9_]+)", RegexOptions.IgnoreCase)]
    private static partial Regex TableDotColumnPattern();
}
