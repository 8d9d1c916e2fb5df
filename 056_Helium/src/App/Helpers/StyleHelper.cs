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

    /// <summary>
    /// The music explorer's node icons, /Images/MusicExplorer/&lt;name&gt;.png (the ImagesDark set with the light
    /// theme, as the other pictures).
    /// </summary>
    private static string MeImage(string name) => $"/{(HeliumGlobal.Instance.UseLightTheme ? "ImagesDark" : "Images")}/MusicExplorer/{name}.png";
    public static string MeAlbumImage => MeImage("album");
    public static string MeArtistImage => MeImage("artist");
    public static string MeCollectionImage => MeImage("collection");
    public static string MeHeartImage => MeImage("heart");
    public static string MeLabelsImage => MeImage("labels");
    public static string MePlaylistImage => MeImage("playlist");
    public static string MeStarImage => MeImage("star");
    public static string MeGenreImage => MeImage("genre");
    public static string MeYearImage => MeImage("year");
    public static string MeMyComputerImage => MeImage("mycomputer");
    public static string MeDriveImage => MeImage("drive");
    public static string MeTreeImage => MeImage("tree");
    public static string MeTrackImage => MeImage("track");
    public static string MeDatabaseImage => MeImage("database");
    public static string MeFolderImage => MeImage("folder");
    public static string MeFolderOpenImage => MeImage("folderopen");
    public static string MeDefaultImage => MeImage("default");
    public static string MeDefaultOpenImage => MeImage("defaultopen");
    public static string MeUserdefinedImage => MeImage("userdefined");
    public static string MeMoodTempoImage => MeImage("moodtempo");
    public static string MeTitleImage => MeImage("title");
    public static string MePlsFolder => MeImage("plsfolder");
    public static string MeSmpFolder => MeImage("smpfolder");

    public static double LargerFontSize
    {
        get
        {
            var size = 14;
            // Large thumbnails give 15; every other size gives 14. The offset is added in both
            // cases.
            if (HeliumGlobal.Instance.ThumbnailSize == ThumbnailSize.Large) size = 15;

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

    /// <summary>The highlight behind the navigation bar's active button: the theme's primary accent.</summary>
    public static Color NavButtonBgColor => Theme?.PrimaryAccent ?? Color.FromRgb(0, 122, 204);

    /// <summary>The left sidebars' background (the theme's LSB colour).</summary>
    public static SolidColorBrush LsbBgColor => new(Theme?.LsbBg ?? Color.FromRgb(37, 37, 38));

    /// <summary>The views' background (the theme's main colour).</summary>
    public static SolidColorBrush MainBgBrush => new(Theme?.MainBg ?? Color.FromRgb(30, 30, 30));

    /// <summary>The band under a thumbnail (the theme's thumbnail colour).</summary>
    public static SolidColorBrush ThumbnailBottomColor => new(Theme?.ThumbnailBottomBg ?? Color.FromRgb(45, 45, 48));

    /// <summary>The glow behind text over pictures: dark on a dark theme, light on a light one.</summary>
    public static Color BlurColorEx => HeliumGlobal.Instance.UseLightTheme ? Colors.White : Colors.Black;

    /// <summary>The half-transparent layer over a thumbnail, and over a selected one (the accent).</summary>
    public static SolidColorBrush OverlayBrush => new(Color.FromArgb(0x88, 0, 0, 0));

    public static SolidColorBrush OverlayBrushSelected => new(WithAlpha(Theme?.PrimaryAccent ?? Color.FromRgb(0, 122, 204), 0x88));

    /// <summary>The album/artist toggle of the artists view: plain, or the accent when album artists are shown.</summary>
    public static Color AlbumArtistToggleColor => HeliumGlobal.Instance.UseLightTheme ? Color.FromRgb(30, 30, 30) : Color.FromRgb(241, 241, 241);

    public static Color AlbumArtistToggleSelectedColor => Theme?.PrimaryAccent ?? Color.FromRgb(0, 122, 204);

    /// <summary>The details pages' header background: the main colour running into the alternative one, or flat.</summary>
    public static Brush BgDetailsGradientBrush => new LinearGradientBrush(Theme?.MainBg ?? Colors.Black, Theme?.AlternativeBg ?? Colors.Black, 90);

    public static Brush FlatBgDetailsGradientBrush => new SolidColorBrush(Theme?.MainBg ?? Colors.Black);

    /// <summary>Thumbnail sizes of the library views (Options: thumbnail size and ratio).</summary>
    public static double ThumbnailWidth => HeliumGlobal.Instance.ThumbnailWidth;

    public static double ThumbnailActualHeightAlbums => HeliumGlobal.Instance.ThumbnailHeightAlbums;

    public static System.Windows.GridLength ThumbnailHeigtAlbumsGd => new(HeliumGlobal.Instance.ThumbnailHeightAlbums);

    /// <summary>The selection boxes of the album and artist items (the views' multi-select).</summary>
    public static bool EnableMultiSelect => HeliumGlobal.Instance.MultiSelectAlbums;

    public static bool EnableMultiSelectArtists => HeliumGlobal.Instance.MultiSelectArtists;

    /// <summary>The genre and year tiles' text.</summary>
    public static double GenreYearFontSize => LargerFontSize + 4;

    /// <summary>The text styles that follow the theme (the application's resources of the same names).</summary>
    public static System.Windows.Style AdaptiveLinkStyleDim => FindStyle("AdaptiveLinkStyleDim");
    public static System.Windows.Style AdaptiveMainHeaderStyle => FindStyle("AdaptiveMainHeaderStyle");
    public static System.Windows.Style AdaptiveTextStyleDim => FindStyle("AdaptiveTextStyleDim");

    /// <summary>
    /// The brushes the views' XAML reads from the application's resources, made again from the active theme (start-up,
    /// and after the theme or the thumbnail size changed in Options).
    /// </summary>
    public static void GenerateBrushes()
    {
        var resources = System.Windows.Application.Current.Resources;
        resources["MainBgBrush"] = MainBgBrush;
        resources["LsbBgBrush"] = LsbBgColor;
        resources["ThumbnailBottomBrush"] = ThumbnailBottomColor;
        resources["OverlayBrush"] = OverlayBrush;
        resources["OverlayBrushSelected"] = OverlayBrushSelected;
        resources["BgDetailsGradientBrush"] = BgDetailsGradientBrush;
        UpdateMultiSelect(EnableMultiSelect);
    }

    /// <summary>Options opened: the brushes follow the settings as they stand.</summary>
    public static void Init() => GenerateBrushes();

    private static ColorThemeDefinition Theme => HeliumGlobal.Instance.ActiveTheme;

    private static Color WithAlpha(Color color, byte alpha) => Color.FromArgb(alpha, color.R, color.G, color.B);

    private static System.Windows.Style FindStyle(string key) => System.Windows.Application.Current.TryFindResource(key) as System.Windows.Style;
    /// <summary>
    /// Shows or hides the selection boxes of the artist items: the resource "ArtistMultiSelectVisibility" that the
    /// artist item templates read.
    /// </summary>
    public static void UpdateMultiSelectArtist(bool enabled)
    {
        System.Windows.Application.Current.Resources["ArtistMultiSelectVisibility"] =
            enabled ? System.Windows.Visibility.Visible : System.Windows.Visibility.Collapsed;
    }
}
