/*
 * Picture download targets: Album (0, the default), Artist (1), Label (2).
 */
namespace Helium.App.Dialogs;

public enum PictureDownloadMode
{
    Album,
    
    Artist,
    
    Label
}
