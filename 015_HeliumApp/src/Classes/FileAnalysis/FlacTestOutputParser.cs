/*
 * Turns the lines printed by flac -t into a FlacTestOutput by checking each trimmed line against a
 * fixed order of markers: error code, decoder state, md5 mismatch, decoding-error banner, then any
 * other "ERROR". A line is handled by the first marker it matches, so a line holding both an error
 * code and a state counts only as an error. Error messages are collected as text, then grouped
 * into counts. Ok is decided only by the last line, never by the collected errors.
 */
namespace Helium.App.Classes.FileAnalysis;

using System.Linq;

/// <summary>
/// pure text fsm over flac.exe -t .
/// </summary>
public static class FlacTestOutputParser
{
    #region -- field --

    private const string ErrorCodeMarker = "*** got error code";
    private const string StateMarker = "state = ";
    private const string Md5Marker = "MD5 signature mismatch";
    private const string DecodingErrorMarker = "ERROR while decoding data";

    #endregion

    #region -- methods --

    /// <summary>
    /// parses the output lines of flac -t .
    /// </summary>
    public static FlacTestOutput Parse(IReadOnlyList<string> lines, string testedFileName)
    {
        string prefix = testedFileName + ": ";

        List<string> errorMessages = new();
        string? state = null;
        bool md5Mismatch = false;

        foreach (string raw in lines)
        {
            string line = raw.Trim();

            if (line.StartsWith(prefix, StringComparison.OrdinalIgnoreCase))
            {
                line = line.Substring(prefix.Length);
            }

            int errorCodeIndex = line.IndexOf(ErrorCodeMarker, StringComparison.OrdinalIgnoreCase);
            if (errorCodeIndex >= 0)
            {
                string afterMarker = line.Substring(errorCodeIndex + ErrorCodeMarker.Length);
                int colon = afterMarker.IndexOf(':');
                // Keeps only the text after the first colon following the marker, e.g. "*** got
                // error code 3: LOST_SYNC" gives "LOST_SYNC"; with no colon the whole remainder is
                // kept.
                errorMessages.Add((colon >= 0 ? afterMarker.Substring(colon + 1) : afterMarker).Trim());
                continue;
            }

            int stateIndex = line.IndexOf(StateMarker, StringComparison.OrdinalIgnoreCase);
            if (stateIndex >= 0)
            {
                // Each later state line overwrites the earlier one, so the last state printed
                // wins.
                state = line.Substring(stateIndex + StateMarker.Length).Trim();
                continue;
            }

            if (line.Contains(Md5Marker, StringComparison.OrdinalIgnoreCase))
            {
                md5Mismatch = true;
                continue;
            }

            // The banner line contains "ERROR", so it must be skipped here, or the generic check
            // below would add it as a message.
            if (line.Contains(DecodingErrorMarker, StringComparison.OrdinalIgnoreCase))
            {
                continue;
            }

            // This match is case-sensitive, unlike the markers above, so a lowercase "error" is
            // not collected; "ERROR: bad frame" yields "bad frame".
            int errIndex = line.IndexOf("ERROR", StringComparison.Ordinal);
            if (errIndex >= 0)
            {
                errorMessages.Add(line.Substring(errIndex + "ERROR".Length).TrimStart(',', ':', ' '));
            }
        }

        // Uses the raw last line, trimmed but with its file prefix kept; an empty list gives null,
        // so ok is false.
        string? lastLine = lines.Count > 0 ? lines[lines.Count - 1].Trim() : null;
        bool ok = lastLine is not null &&
                  string.Equals(lastLine, testedFileName + ": ok", StringComparison.OrdinalIgnoreCase);

        // Empty messages are dropped and the rest are grouped ignoring case: two "LOST_SYNC" and
        // one "lost_sync" become one error with count 3.
        IReadOnlyList<FlacDecoderError> errors =
            errorMessages
                .Where(message => message.Length > 0)
                .GroupBy(message => message, StringComparer.OrdinalIgnoreCase)
                .Select(g => new FlacDecoderError(g.Key, g.Count()))
                .ToList();

        return new FlacTestOutput(ok, errors, state, md5Mismatch, lastLine);
    }

    #endregion
}
