using System;

namespace Helium.App.Models.Types
{
    /// <summary>
    /// How many tracks the library held on a date (the file-type trend chart).
    /// </summary>
    public class FileTypeTrendItem
    {
        public DateTime AddedDate { get; set; }
        public int Count { get; set; }
    }
}
