namespace Helium.App.Models.Types
{
    /// <summary>
    /// The ".." entry at the top of a playlist folder's list: a double-click on it goes up one folder level.
    /// </summary>
    public class HeliumPlaylistParentFolder
    {
        public int ParentFolderId { get; set; }
        public string Name { get; set; } = "..";
        /// <summary>The name of the folder the entry goes up to, as a playlist picker shows it.</summary>
        public string ParentName { get; set; }
        public override string ToString() => Name;
    }
}
