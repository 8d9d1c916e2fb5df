/*
 * Decides whether text looks like timed lyrics. It counts non-blank lines that hold a timecode
 * such as [1:23], [01:23.45] or [01:23:456]. The text is accepted when enough such lines appear
 * with a tag like [ti:...] or [offset:...], or when they make up a large enough share of all
 * non-blank lines.
 */
using System.Linq;
using System.Text.RegularExpressions;

namespace Helium.Core.Utils
{
    public static class LrcDetector
    {
        private static readonly Regex TimecodeRegex = new Regex(@"\[\d{1,2}:\d{2}(?:[.:]\d{1,3})?\]", RegexOptions.Compiled);
        private static readonly Regex TagRegex = new Regex(@"\[(ti|ar|al|by|offset):[^\]]+\]", RegexOptions.Compiled | RegexOptions.IgnoreCase);

        public static bool IsLrc(string content, int minTimecodeLines = 1, double minTimecodeLineRatio = 0.05)
        {
            if (string.IsNullOrWhiteSpace(content))
                return false;

            var lines = content
                .Split(new[] { "\r\n", "\n" }, System.StringSplitOptions.None)
                .Where(l => !string.IsNullOrWhiteSpace(l))
                .ToArray();

            if (lines.Length == 0)
                return false;

            int timecodeLines = lines.Count(line => TimecodeRegex.IsMatch(line));
            bool hasTagLine = TagRegex.IsMatch(content);

            if (timecodeLines >= minTimecodeLines && hasTagLine)
                return true;

            // With the defaults, 3 timecode lines out of 50 (ratio 0.06) pass without a tag, but 2
            // of 50 (0.04) do not.
            var ratio = (double)timecodeLines / lines.Length;
            return timecodeLines >= minTimecodeLines && ratio >= minTimecodeLineRatio;
        }
    }
}
