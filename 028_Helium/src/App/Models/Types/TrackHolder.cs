namespace Helium.App.Models.Types
{
    /// <summary>
    /// A track's id and full file name.
    /// </summary>
    public class TrackHolder
    {
        public int Id { get; set; }
        public string Filename { get; set; }
    }
}
