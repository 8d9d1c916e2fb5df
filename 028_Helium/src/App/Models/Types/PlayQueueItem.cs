namespace Helium.App.Models.Types
{
    /// <summary>
    /// A play queue entry: the track and whether the user queued it (rather than auto-enqueue).
    /// </summary>
    public class PlayQueueItem
    {
        public int Id { get; set; }
        public bool Manual { get; set; }
    }
}
