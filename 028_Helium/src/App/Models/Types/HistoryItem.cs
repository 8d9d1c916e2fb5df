using System;

namespace Helium.App.Models.Types
{
    /// <summary>
    /// One play of a track (tblHistory).
    /// </summary>
    public class HistoryItem
    {
        public int DetailId { get; set; }
        public DateTime PlayedDate { get; set; }
    }
}
