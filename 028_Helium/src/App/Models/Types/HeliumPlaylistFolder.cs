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
    }
}
