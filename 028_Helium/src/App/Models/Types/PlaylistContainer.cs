namespace Helium.App.Models.Types
{
    /// <summary>
    /// A playlist's id and name (lists to pick a playlist from).
    /// </summary>
    public class PlaylistContainer
    {
        public int Id { get; set; }
        public string Name { get; set; }
    }
}
