namespace Helium.App.Models.Types
{
    /// <summary>
    /// A folder of the playlist tree (tblPlaylistFolders); ParentFolderId is that of the folder it sits in.
    /// </summary>
    public class HeliumPlaylistFolder
    {
        public int FolderId { get; set; }
        public string FolderName { get; set; }
        public int ParentFolderId { get; set; }

        /// <summary>"subfolders / playlists" directly in the folder, as a playlist picker shows it.</summary>
        public string Summary { get; set; }
        public string Tooltip { get; set; }
        public override string ToString() => FolderName;
    }
}
