/*
 * One cue track: artist, title, length, the start position as a DateTime's time of day, and disc
 * numbers.
 */
using System;

namespace Helium.Models.Classes
{
    public class CueItem
    {
        public string Artist { get; set; }
        public string Title { get; set; }
        public TimeSpan TrackLength { get; set; }
        public DateTime Offset { get; set; }
        public int CurrentCd { get; set; }
        public int TotalCds { get; set; }
    }
}
