namespace Streamer.Launcher.Infrastructure.Helpers
{
    /// <summary>
    /// What the busy window shows while BusyWindowFactory keeps it open.
    /// </summary>
    public class BusyWindowViewModel
    {
        public string Title { get; set; }

        public string Message { get; set; }
    }
}
