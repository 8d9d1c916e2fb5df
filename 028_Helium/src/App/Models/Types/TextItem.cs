using System;

namespace Helium.App.Models.Types
{
    /// <summary>
    /// A named count for the statistics lists and charts: Name is shown, Value counted, Tag numbers the entry, TimePoint is the day it stands for.
    /// </summary>
    public class TextItem
    {
        public string Name { get; set; }
        public int Value { get; set; }
        public int Tag { get; set; }
        public DateTime TimePoint { get; set; }

        /// <summary>
        /// For the statistics tops: the count again, its share of the total in percent, and the name shown where
        /// Name holds a code (release types).
        /// </summary>
        public int TotalPlays { get; set; }
        public double PercentOfTotal { get; set; }
        public string DisplayName { get; set; }
    }
}
