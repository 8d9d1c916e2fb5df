using ZalreLia.Abstractions.Types;

namespace Helium.App.ViewModels;

/// <summary>
/// A picture the now-playing biography pane can show: the artist picture or one embedded in the playing file
/// (FromTags), with its pixel size.
/// </summary>
public class NowPlayingPicture
{
    public string Filename { get; set; }
    public ImPictureTypes PictureType { get; set; }
    public bool FromTags { get; set; }
    public int Width { get; set; }
    public int Height { get; set; }
}
