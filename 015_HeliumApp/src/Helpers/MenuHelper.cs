namespace Helium.App.Helpers;

/// <summary>
/// Names of the command codes of the album menu (MenuBuilder.BuildAlbumsMenu), as the full-size album picture reads
/// its items' tags.
/// </summary>
public static class MenuHelper
{
    public enum MenuOptions
    {
        EnqueueNext = 0,
        EnqueueLast = 1,
        Ate = 2,
        ChangePicture = 3,
        ViewOriginal = 4,
        Delete = 5,
        OpenInExplorer = 6,
        AddToPlaylist = 7,
        DownloadPicture = 8,
        BrowseInMusicExplorer = 9,
        ClearPicture = 10,
        RenameFolder = 11,
        SavePictureToTags = 12
    }
}
