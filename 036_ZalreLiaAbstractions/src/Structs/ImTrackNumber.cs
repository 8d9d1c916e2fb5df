/*
 * Holds a track-style number as Current and Total ints, with -1 meaning absent. Populate parses
 * "N/M" or "N" text into the two fields. ContentAsString turns them back into text, zero-padding
 * single digits when the settings ask for it.
 */
using ZalreLia.Abstractions.Interfaces;

namespace ZalreLia.Abstractions.Structs;

/// <summary>
/// version of track number
/// </summary>
public struct ImTrackNumber
{
    public int Current;
    public int Total;
    public static ImTrackNumber Create(int current, int total)
    {
        return new ImTrackNumber { Current = current, Total = total };
    }

    /// <summary>
    /// populates self with a string that can be parsed to ints
    /// </summary>
    /// <param name="data"></param>
    public void Populate(string data)
    {
        // Both fields start at -1, so null or empty input leaves them absent, and ContentAsString
        // then returns an empty string.
        Current = -1;
        Total = -1;
        if (string.IsNullOrEmpty(data))
        {
            return;
        }
        // Strips U+FEFF byte-order marks, which would otherwise make the integer parse fail.
        data = data.Replace("\uFEFF", "");

        var slashPos = data.IndexOf('/');
        // Requires slashPos > 0, so "/12" takes the else branch: its parse fails, giving Current 0
        // and Total -1.
        if (slashPos > 0)
        {
            var currentString = data.Substring(0, slashPos).Trim('\0', ' ');
            var totalString = data.Substring(slashPos + 1).Trim();
            // A failed TryParse writes 0 into the field, so "3/x" yields Current 3 and Total 0.
            int.TryParse(currentString, out Current);
            int.TryParse(totalString, out Total);
        }
        else
        {
            // With no slash, "7" gives Current 7 and leaves Total at -1.
            Current = int.TryParse(data, out var value) ? value : 0;
        }
    }
    /// <summary>
    /// returns a string of the format N/M or N or 0/M
    /// </summary>
    public readonly string ContentAsString(IIMTagSettings session)
    {
        var pad = false;
        if (session != null)
        {
            pad = session.PadTrackNumbersWithZeros;
        }
        string s = string.Empty;
        if (Current < 0 && Total < 0)
        {
            return string.Empty;
        }
        if (Current >= 0)
        {
            if (pad)
            {
                // Padding applies only below 10: 7 becomes "07" and 12 stays "12", so Current 3
                // and Total 12 give "03/12".
                s = Current < 10 ? "0" + Current : Current.ToString();
            }
            else
            {
                s = Current.ToString();
            }
        }
        if (Total >= 0)
        {
            string t;
            if (pad)
            {
                t = Total < 10 ? "0" + Total : Total.ToString();
            }
            else
            {
                t = Total.ToString();
            }
            // When Current is absent but Total is present, a "0/" prefix is added, e.g. "0/12".
            s = string.IsNullOrEmpty(s) ? "0/" + t : s + "/" + t;
        }
        return s;
    }
}
