/*
 * Shows a theme preview window. Brushes and toolbar icons are built from a ColorThemeDefinition
 * and stored in the window's resources before the markup is initialized. When the window loads,
 * fixed sample navigation entries, KPI cards and a track list are bound to the named item
 * controls. The track rows read their colors back from those same resource keys, so the resource
 * step must run first.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using Helium.App.Models;

namespace Helium.App.Features.Options.Visual;

public partial class ThemePreviewWindow
{
    public ThemePreviewWindow(ColorThemeDefinition theme, string themeName)
    {
        // Resources are filled before InitializeComponent so that lookups made while the markup
        // loads can already find these keys.
        this.BuildPreviewResources(theme);
        this.InitializeComponent();
        this.Header = $"Theme Preview — {themeName}";
        this.Loaded += this.OnLoaded;
    }

    private void BuildPreviewResources(ColorThemeDefinition theme)
    {
        // Light themes use TelerikMain and fall back to white when it is null. Dark themes use
        // MainBg instead.
        this.Resources["PreviewMainBrush"]      = new SolidColorBrush(theme.IsLight ? (theme.TelerikMain ?? Colors.White) : theme.MainBg);
        this.Resources["PreviewAlternativeBrush"] = new SolidColorBrush(theme.AlternativeBg);
        this.Resources["PreviewLsbBrush"]       = new SolidColorBrush(theme.LsbBg);
        this.Resources["PreviewCardBrush"]       = new SolidColorBrush(theme.ThumbnailBottomBg);
        this.Resources["PreviewAccentBrush"]     = new SolidColorBrush(theme.PrimaryAccent);
        this.Resources["PreviewSelectionBrush"]   = new SolidColorBrush(theme.TelerikAccentMain ?? theme.SecondaryAccent);
        this.Resources["PreviewProgressBrush"]    = new SolidColorBrush(theme.SecondaryAccent);
        this.Resources["PreviewMouseOverBrush"]   = new SolidColorBrush(theme.TelerikMouseOver ?? theme.AlternativeBg);
        // The fixed fallback RGB is used only when the theme defines no playing-track color.
        var playingColor = theme.PlayingTrackColor ?? Color.FromRgb(176, 100, 171);
        // Alpha 170 of 255 makes the playing row about two-thirds opaque, whichever color was
        // chosen.
        this.Resources["PreviewPlayingTrackBrush"] = new SolidColorBrush(Color.FromArgb(170, playingColor.R, playingColor.G, playingColor.B));
        this.Resources["InsightCardBg"] = new SolidColorBrush(theme.ThumbnailBottomBg);

        // With no complementary color, the highlight moves 18% from LsbBg toward PrimaryAccent.
        // For example, a red channel of 20 toward 220 becomes 20 + 200 × 0.18 = 56.
        var navHighlight = theme.TelerikComplementary ?? Blend(theme.LsbBg, theme.PrimaryAccent, 0.18);
        this.Resources["PreviewNavHighlightBrush"] = new SolidColorBrush(navHighlight);
        this.Resources["PreviewForegroundBrush"]  = new SolidColorBrush(theme.IsLight ? Color.FromRgb(30, 30, 30) : Color.FromRgb(241, 241, 241));
        this.Resources["PreviewStrongBrush"]      = new SolidColorBrush(theme.TelerikStrong ?? (theme.IsLight ? Color.FromRgb(113, 113, 113) : Color.FromRgb(153, 153, 154)));
        this.Resources["PreviewBorderBrush"]      = new SolidColorBrush(theme.TelerikPrimary ?? (theme.IsLight ? Color.FromRgb(204, 206, 219) : Color.FromRgb(63, 63, 70)));

        // Light themes load icons from /ImagesDark/ and all other themes from /Images/. The file
        // names stay the same.
        var iconFolder = theme.IsLight ? "/ImagesDark/" : "/Images/";
        // The relative component URI points into the Helium.App assembly's resources rather than
        // the file system.
        this.Resources["PreviewPrevIcon"]  = new BitmapImage(new Uri("/Helium.App;component" + iconFolder + "prev.png", UriKind.Relative));
        this.Resources["PreviewPlayIcon"]  = new BitmapImage(new Uri("/Helium.App;component" + iconFolder + "play.png", UriKind.Relative));
        this.Resources["PreviewStopIcon"]  = new BitmapImage(new Uri("/Helium.App;component" + iconFolder + "stop.png", UriKind.Relative));
        this.Resources["PreviewNextIcon"]  = new BitmapImage(new Uri("/Helium.App;component" + iconFolder + "next.png", UriKind.Relative));
    }

    private void OnLoaded(object sender, RoutedEventArgs e)
    {
        var imgDir = "/Helium.App;component/Images/Views/";

        this.NavItems.ItemsSource = new List<MockNavItem>
        {
            new(imgDir + "explorer2.png", "Music Explorer", false),
            new(imgDir + "album.png", "Albums", true),
            new(imgDir + "artists.png", "Artists", false),
            new(imgDir + "tracks.png", "Tracks", false),
            new(imgDir + "playlists.png", "Playlists", false),
        };

        // Value colors come from application-level resources, so those four KPI keys must exist
        // there for the casts to succeed.
        this.KpiCards.ItemsSource = new List<MockKpiItem>
        {
            new("Total Tracks".ToUpperInvariant(), "12,847", "in your library", (SolidColorBrush)Application.Current.Resources["KpiColorBlue"])   { },
            new("Artists".ToUpperInvariant(), "1,203", "unique artists", (SolidColorBrush)Application.Current.Resources["KpiColorGreen"])   { },
            new("Playtime".ToUpperInvariant(), "847 hrs", "of music", (SolidColorBrush)Application.Current.Resources["KpiColorYellow"]) { },
            new("Albums".ToUpperInvariant(), "2,491", "releases", (SolidColorBrush)Application.Current.Resources["KpiColorPurple"]) { },
        };

        var mockTracks = new List<MockTrack>
        {
            new("Daft Punk", "Get Lucky", "Random Access Memories", 2013),
            new("Bonobo", "Kerala", "Migration", 2017),
            new("Bicep", "Glue", "Bicep", 2017),
            new("Röyksopp", "Eple", "Melody A.M.", 2001),
            new("Caribou", "Can't Do Without You", "Our Love", 2014),
            new("Moderat", "Bad Kingdom", "II", 2013),
            new("Tycho", "Awake", "Awake", 2014),
            new("Four Tet", "Two Thousand and Seventeen", "New Energy", 2017),
            new("Jon Hopkins", "Emerald Rush", "Singularity", 2018),
            new("Nils Frahm", "Says", "Spaces", 2013),
        };

        // These casts rely on BuildPreviewResources having stored SolidColorBrush instances under
        // each key.
        var mainBrush = (SolidColorBrush)this.Resources["PreviewMainBrush"];
        var altBrush  = (SolidColorBrush)this.Resources["PreviewAlternativeBrush"];
        var fgBrush   = (SolidColorBrush)this.Resources["PreviewForegroundBrush"];
        var strongBrush = (SolidColorBrush)this.Resources["PreviewStrongBrush"];
        var mouseOverBrush = (SolidColorBrush)this.Resources["PreviewMouseOverBrush"];
        var playingBrush  = (SolidColorBrush)this.Resources["PreviewPlayingTrackBrush"];
        var selectedColor = ((SolidColorBrush)this.Resources["PreviewSelectionBrush"]).Color;
        // Selected rows use the selection color at alpha 204 (80% opaque), so the row beneath
        // shows through slightly.
        var selectedRowBrush = new SolidColorBrush(Color.FromArgb(204, selectedColor.R, selectedColor.G, selectedColor.B));
        var selectedTextBrush = new SolidColorBrush(Colors.White);

        this.MockTrackList.ItemsSource = mockTracks.Select((t, i) =>
        {
            // Rows 1, 2 and 3 each show one fixed state (selected, hover, playing), so every state
            // appears once in the preview. The checks run in that order, and the first match sets
            // the row brush.
            var isSelected = i == 1;
            var isHover    = i == 2;
            var isPlaying  = i == 3;
            // Rows without a state alternate by index parity: even indices use the main brush and
            // odd ones the alternative brush. For example, row 0 is main and row 4 is main, while
            // rows 5 through 9 switch back and forth.
            return new MockTrackRow(t.Artist, t.Title, t.Album, t.Year,
                RowBrush: isSelected ? selectedRowBrush : isHover ? mouseOverBrush : isPlaying ? playingBrush : (i % 2 == 0 ? mainBrush : altBrush),
                TextBrush: isSelected ? selectedTextBrush : fgBrush,
                YearBrush: isSelected ? selectedTextBrush : strongBrush);
        }).ToList();
    }

    private void Close_OnClick(object sender, RoutedEventArgs e) => this.Close();

    /// <summary>
    /// Linear interpolation per channel: t = 0 returns a and t = 1 returns b. The byte cast
    /// truncates toward zero. Alpha is not blended, so the result is always fully opaque.
    /// </summary>
    private static Color Blend(Color a, Color b, double t) => Color.FromRgb(
        (byte)(a.R + (b.R - a.R) * t),
        (byte)(a.G + (b.G - a.G) * t),
        (byte)(a.B + (b.B - a.B) * t));

    /// <summary>
    /// These records are the item objects bound to the three lists. MockTrack carries raw data, and
    /// MockTrackRow adds the brushes chosen for each row.
    /// </summary>
    private record MockNavItem(string IconPath, string Label, bool IsSelected);
    private record MockTrack(string Artist, string Title, string Album, int Year);
    private record MockTrackRow(string Artist, string Title, string Album, int Year, SolidColorBrush RowBrush, SolidColorBrush TextBrush, SolidColorBrush YearBrush);
    private record MockKpiItem(string Label, string Value, string Description, SolidColorBrush ValueBrush);
}
