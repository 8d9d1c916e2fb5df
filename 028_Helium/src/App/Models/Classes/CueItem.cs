/*
 * Plain data holder for one track entry: artist, title, length, offset, and its CD number out of
 * the total.
 */
using System;

namespace Helium.App.Models.Classes
{
    public class CueItem
    {
        public string? Artist { get; set; }
        public string? Title { get; set; }
        public TimeSpan TrackLength { get; set; }
        public DateTime Offset { get; set; }
        public int CurrentCd { get; set; }
        public int TotalCds { get; set; }
    }
}
