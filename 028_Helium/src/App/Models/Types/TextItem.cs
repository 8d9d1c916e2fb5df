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
    }
}
