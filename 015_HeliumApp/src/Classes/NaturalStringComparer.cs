/*
 * Orders strings naturally by splitting each into digit and non-digit runs compared pairwise, so
 * "file2" sorts before "file10" because 2 is less than 10.
 */
using System;
using System.Collections.Generic;
using System.Text.RegularExpressions;

namespace Helium.App.Classes;

public class NaturalStringComparer : IComparer<string>
{
    private static readonly Regex ChunkPattern = new Regex(@"\d+|\D+", RegexOptions.Compiled);

    public int Compare(string? x, string? y)
    {
        if (x == null && y == null) return 0;
        if (x == null) return -1;
        if (y == null) return 1;

        return NaturalCompare(x, y);
    }

    private static int NaturalCompare(string x, string y)
    {
        var xChunks = ChunkPattern.Matches(x);
        var yChunks = ChunkPattern.Matches(y);

        int count = Math.Min(xChunks.Count, yChunks.Count);
        for (int i = 0; i < count; i++)
        {
            var xChunk = xChunks[i].Value;
            var yChunk = yChunks[i].Value;

            // Runs are compared by value only when both parse as long, so "01" equals "1". A digit
            // run too long for long falls back to text comparison.
            if (long.TryParse(xChunk, out long xNum) && long.TryParse(yChunk, out long yNum))
            {
                int numComp = xNum.CompareTo(yNum);
                if (numComp != 0) return numComp;
            }
            else
            {
                int strComp = StringComparer.OrdinalIgnoreCase.Compare(xChunk, yChunk);
                if (strComp != 0) return strComp;
            }
        }

        // When all shared runs match, the string with fewer runs sorts first.
        return xChunks.Count.CompareTo(yChunks.Count);
    }
}
