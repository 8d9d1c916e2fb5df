using System;

namespace Helium.App.Models.Types
{
    /// <summary>
    /// Tracks played on a day some time ago (one week, one month, one year ...); Title names the span.
    /// </summary>
    public class PlayedTimeAgoItem
    {
        public string Title { get; set; }
        public DateTime Date { get; set; }
        public int Count { get; set; }
    }
}
