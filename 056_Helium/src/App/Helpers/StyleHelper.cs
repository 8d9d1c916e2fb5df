using Helium.App.Models;
using System.Windows.Media;

namespace Helium.App.Helpers;

public static class StyleHelper
{
    private static readonly SolidColorBrush NavLinkTextBrush = new(Color.FromRgb(254, 254, 254));
    private static readonly SolidColorBrush SmallGlyphColorLightBrush = new(Color.FromRgb(30, 30, 30));
    private static readonly SolidColorBrush SmallGlyphColorDarkBrush = new(Color.FromRgb(254, 254, 254));
    /// <summary>
    /// 13 plus the user's font size offset.
    /// </summary>
    public static double DefaultFontSize => 13 + HeliumGlobal.Instance.FontSizeChange;
    public static double AdaptiveLinkOpacity => 0.4;

    /// <summary>The favourite marker shown in the Favourite column header.</summary>
    public static string IsFavImage => "/Images/isfavr.png";
    /// <summary>The track icon of the rename preview tree.</summary>
    public static string TracksIcon => "/Images/Views/tracks.png";

    public static SolidColorBrush NavLinkBrush => NavLinkTextBrush;

    public static double LargerFontSize
    {
        get
        {
            // 0 = thumbnailsmall, 1=medium, 2=big
            var size = 14;
            // Thumbnail size 0 gives 15; every other size gives 14. The offset is added in both
            // cases.
            if ((int)HeliumGlobal.Instance.ThumbnailSize == 0) size = 15;

            if (HeliumGlobal.Instance.ThumbnailSize == ThumbnailSize.Medium) size = 14;

            return size + HeliumGlobal.Instance.FontSizeChange;
        }
    }
    /// <summary>
    /// Always the near-white brush, the same one SmallGlyphColor returns in the dark theme.
    /// </summary>
    public static SolidColorBrush SmallGlyphColorLight => SmallGlyphColorDarkBrush;
    public static SolidColorBrush SmallGlyphColor => HeliumGlobal.Instance.UseLightTheme ? SmallGlyphColorLightBrush : SmallGlyphColorDarkBrush;

    /// <summary>
    /// Shows or hides the selection boxes of the album items: the resource "AlbumMultiSelectVisibility" that the
    /// album item templates read.
    /// </summary>
    public static void UpdateMultiSelect(bool enabled)
    {
        System.Windows.Application.Current.Resources["AlbumMultiSelectVisibility"] =
            enabled ? System.Windows.Visibility.Visible : System.Windows.Visibility.Collapsed;
    }
}
