namespace Helium.Api.Models.Types.Progress
{
    /// <summary>
    /// One progress report of a library scan, sent to the clients of the database hub.
    /// </summary>
    public class UpdateDbProgress
    {
        public int CurrentProgress { get; set; }
        public int CurrentMax { get; set; }
        public int TotalProgress { get; set; }
        public int TotalMax { get; set; }
        public string Description { get; set; }
        public bool Finished { get; set; }
    }
}
