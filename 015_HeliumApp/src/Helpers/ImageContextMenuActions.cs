namespace Helium.App.Helpers;

/// <summary>
/// Entries of the picture menu of an album in the picture downloader
/// (MenuBuilder.BuildAlbumDownloadMenu).
/// </summary>
public enum ImageContextMenuActions
{
    Download,
    Find,
    Clipboard,
    Reset
}
