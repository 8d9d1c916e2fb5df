/*
 * Converts a "minutes:seconds" duration string such as "3:45" into total seconds (225).
 */
using System;

namespace DiscogsPlugin
{
    public static class DateTimeParser
    {
        public static int DurationToSeconds(string duration)
        {
            // A string without a colon, such as "225", yields 0.
            if (!duration.Contains(':'))
            {
                return 0;
            }
            int minutes = 0;
            int seconds = 0;
            // Only the first two colon-separated parts are read, and a part that does not parse
            // counts as 0, so "x:30" gives 30.
            string[] values = duration.Split(':');
            try
            {
                minutes = int.Parse(values[0]);
            }
            catch (Exception)
            {
                minutes = 0;
            }
            try
            {
                seconds = int.Parse(values[1]);
            }
            catch (Exception)
            {
                seconds = 0;
            }
            return (minutes * 60) + seconds;
        }
    }
}
