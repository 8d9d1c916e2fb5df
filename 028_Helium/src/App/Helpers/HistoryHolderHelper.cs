using System;

namespace Helium.App.Helpers
{
    /// <summary>
    /// One play from tblHistory: the track, when, and by which user.
    /// </summary>
    public class HistoryHolderHelper
    {
        public int DetailId { get; set; }
        public DateTime PlayedDate { get; set; }
        public int UserId { get; set; }
    }
}
