using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text.Json;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using Helium.Abstractions.Interfaces;
using Helium.Abstractions.Interfaces.Models;
using Helium.App.Helpers;
using Helium.App.Infrastructure.Bootstrapper;
using Helium.App.Infrastructure.Commands;
using Helium.App.Infrastructure.Events;
using Helium.App.Models;
using Helium.App.Models.Helpers;
using Helium.App.Models.Types;
using Helium.App.Types;
using Helium.Models;
using Telerik.Windows.Controls;

namespace Helium.App.UserControls.Views;

/// <summary>
/// The tracks page's "album details" mode: the shown tracks grouped by album, each album with its picture and its
/// tracks in rows whose columns follow the album-details column layout (adcolumns3.json, chosen in SelectColumns).
/// The rows and albums are filled by the generated templates AlbumDetailsViewUserControl_DataTemplate3/4.
/// </summary>
public partial class AlbumDetailsViewUserControl : UserControl
{
    /// <summary>Rows shown of an album before it must be expanded.</summary>
    private const int CollapsedRows = 12;
    private const double RowHeight = 22;

    private readonly ObservableCollection<HeliumDisplayAlbum> _albums = new();
    private readonly Dictionary<RadListBox, HeliumDisplayAlbum> _trackLists = new();
    private ITracksPage _tracksPage;

    /// <summary>The album info panels' heart: sets the album's favourite state (a SetFavouriteHolder) and announces it.</summary>
    public RelayCommand ChangeFavCommand { get; }

    /// <summary>Raised with the tracks the user removes with the Delete key; the page removes them.</summary>
    public Action<List<HeliumTrack>> RemoveTracksAction { get; set; }

    public AlbumDetailsViewUserControl()
    {
        InitializeComponent();
        // The info panels find ChangeFavCommand through this control's DataContext.
        DataContext = this;
        ChangeFavCommand = new RelayCommand(o =>
        {
            if (!GeneralAppHelpers.UnlockPartymode() || o is not SetFavouriteHolder holder) return;
            ServiceLocator.Instance.AlbumViewBusiness.SetAlbumFavourite(holder.Id, holder.State);
            var album = _albums.FirstOrDefault(x => x.AlbumId == holder.Id);
            if (album != null) album.IsFavourite = holder.State;
            ServiceLocator.Instance.EventAggregator.PublishAsync(new AlbumFavouriteChangedSoftEvent
            {
                AlbumId = holder.Id,
                IsFavourite = holder.State
            });
        });
        AlbumsList.ItemsSource = _albums;
        AlbumDetailsViewLayout.Load();
    }

    /// <summary>The page whose busy state the view sets while it builds the albums.</summary>
    public void BindInterfaces(ITracksPage tracksPage)
    {
        _tracksPage = tracksPage;
    }

    /// <summary>Delete removes the selected tracks, Ctrl+A selects every track.</summary>
    public void BindShortCuts()
    {
        PreviewKeyDown -= OnPreviewKeyDown;
        PreviewKeyDown += OnPreviewKeyDown;
    }

    private void OnPreviewKeyDown(object sender, KeyEventArgs e)
    {
        if (e.Key == Key.Delete)
        {
            var tracks = SelectedTracks(false);
            if (tracks.Count > 0) RemoveTracksAction?.Invoke(tracks);
            e.Handled = true;
        }
        else if (e.Key == Key.A && (Keyboard.Modifiers & ModifierKeys.Control) == ModifierKeys.Control)
        {
            SelectAllTracks();
            e.Handled = true;
        }
    }

    /// <summary>Builds one album entry per album of the tracks, in the order the tracks come.</summary>
    public async Task Populate(List<HeliumTrack> tracks)
    {
        _tracksPage?.ChangeBusy(true);
        var albumCache = ServiceLocator.Instance.AlbumCache;
        var groups = await Task.Run(() => (tracks ?? new List<HeliumTrack>())
            .GroupBy(x => x.AlbumId)
            .Select(g => (Album: albumCache.GetById(g.Key), Tracks: g.OrderBy(t => t.CurrentCd).ThenBy(t => t.CurrentTrack).ToList()))
            .ToList());

        _albums.Clear();
        _trackLists.Clear();
        foreach (var (album, albumTracks) in groups)
        {
            _albums.Add(ToDisplayAlbum(album, albumTracks));
        }
        _tracksPage?.ChangeBusy(false);
    }

    private static HeliumDisplayAlbum ToDisplayAlbum(HeliumAlbum album, List<HeliumTrack> tracks)
    {
        var first = tracks[0];
        var display = new HeliumDisplayAlbum
        {
            AlbumId = first.AlbumId,
            AlbumName = album?.AlbumName ?? first.Album,
            AlbumArtist = album?.AlbumArtist ?? first.AlbumArtist,
            ReleaseYear = album?.ReleaseYear ?? first.ReleaseYear,
            Rating = album?.Rating ?? 0,
            Tracks = new ObservableCollection<HeliumTrack>(tracks),
            Expandable = tracks.Count > CollapsedRows,
            AdInfoWidth = AlbumDetailsViewLayout.AlbumInfoWidth
        };
        if (album != null) display.FromAlbum(album, 0);
        display.AlbumPicturePath = album?.AlbumPicturePath;
        display.IsFavourite = album?.IsFavourite ?? false;
        display.AlbumImageBitmap = LoadPicture(display.AlbumPicturePath);

        var view = CollectionViewSource.GetDefaultView(display.Tracks);
        // Albums of several discs are grouped per disc.
        if (tracks.Select(x => x.CurrentCd).Distinct().Count() > 1)
        {
            view.GroupDescriptions.Add(new PropertyGroupDescription(nameof(HeliumTrack.CurrentCdString)));
        }
        display.GroupedTracks = view;
        display.Expanded = false;
        display.Height = RowsHeight(display);
        return display;
    }

    private static double RowsHeight(HeliumDisplayAlbum album)
    {
        var rows = album.Expanded ? album.Tracks.Count : Math.Min(album.Tracks.Count, CollapsedRows);
        return rows * RowHeight + 4;
    }

    private static ImageSource LoadPicture(string path)
    {
        if (string.IsNullOrEmpty(path) || !File.Exists(path)) return null;
        var bitmap = new BitmapImage();
        bitmap.BeginInit();
        bitmap.CacheOption = BitmapCacheOption.OnLoad;
        bitmap.CreateOptions = BitmapCreateOptions.IgnoreImageCache;
        bitmap.UriSource = new Uri(path, UriKind.Absolute);
        bitmap.EndInit();
        bitmap.Freeze();
        return bitmap;
    }

    /// <summary>The selected tracks of every album in list order; all tracks when asked and none is selected.</summary>
    public List<HeliumTrack> SelectedTracks(bool allIfNoneSelected)
    {
        var selected = _trackLists.Keys.SelectMany(x => x.SelectedItems.Cast<HeliumTrack>())
            .OrderBy(x => _albums.ToList().FindIndex(a => a.AlbumId == x.AlbumId)).ThenBy(x => x.CurrentCd).ThenBy(x => x.CurrentTrack)
            .ToList();
        if (selected.Count == 0 && allIfNoneSelected)
        {
            selected = _albums.SelectMany(a => a.Tracks).ToList();
        }
        return selected;
    }

    /// <summary>The file of the first selected track; empty when none is selected.</summary>
    public string SelectedFile() => SelectedTracks(false).FirstOrDefault()?.FullFilename ?? string.Empty;

    /// <summary>The album of the first selected track, else the first album shown.</summary>
    public INeonAlbum SelectedAlbum()
    {
        var track = SelectedTracks(false).FirstOrDefault();
        var albumId = track?.AlbumId ?? _albums.FirstOrDefault()?.AlbumId ?? 0;
        return albumId == 0 ? null : ServiceLocator.Instance.AlbumCache.GetById(albumId);
    }

    public bool ViewHasFiles => _albums.Any(a => a.Tracks is { Count: > 0 });

    public void SelectAllTracks()
    {
        foreach (var list in _trackLists.Keys)
        {
            list.SelectAll();
        }
    }

    public void UpdateBpm(int detailId, float bpm)
    {
        UpdateTracks(detailId, t => t.Bpm = bpm);
    }

    /// <summary>Reads the track's rating again from the cache (-1 for the playing track).</summary>
    public void UpdateRating(int detailId, int currentDetailId)
    {
        var id = detailId == -1 ? currentDetailId : detailId;
        var cached = ServiceLocator.Instance.TrackViewBusiness.FromCacheById(id);
        if (cached != null) UpdateTracks(id, t => t.Rating = cached.Rating);
    }

    /// <summary>Sets the track's favourite state (-1 for the playing track).</summary>
    public void UpdateFavourite(int detailId, bool isFavourite)
    {
        var id = detailId == -1 ? ServiceLocator.Instance.BassPlayer.CurrentTrack?.DetailId ?? -1 : detailId;
        UpdateTracks(id, t => t.IsFavourite = isFavourite);
    }

    /// <summary>Shows the album's new picture.</summary>
    public void PastePicture(int albumId)
    {
        var album = _albums.FirstOrDefault(x => x.AlbumId == albumId);
        if (album == null) return;
        var cached = ServiceLocator.Instance.AlbumCache.GetById(albumId);
        album.AlbumPicturePath = cached?.AlbumPicturePath;
        album.AlbumImageBitmap = LoadPicture(album.AlbumPicturePath);
        RefreshAlbum(album);
    }

    private void UpdateTracks(int detailId, Action<HeliumTrack> update)
    {
        foreach (var album in _albums.Where(a => a.Tracks != null && a.Tracks.Any(t => t.DetailId == detailId)))
        {
            foreach (var track in album.Tracks.Where(t => t.DetailId == detailId))
            {
                update(track);
            }
            album.GroupedTracks?.Refresh();
        }
    }

    private void RefreshAlbum(HeliumDisplayAlbum album)
    {
        var index = _albums.IndexOf(album);
        if (index < 0) return;
        _albums[index] = album;
    }

    /// <summary>Lets the user choose the columns and widths of the track rows; the layout is saved and the albums drawn again.</summary>
    public void SelectColumns()
    {
        var dialog = new Helium.App.Dialogs.SelectColumns();
        dialog.SetAlbumDetailsMode();
        dialog.Populate(AlbumDetailsViewLayout.Columns);
        dialog.ShowDialog();
        if (!dialog.DialogResult.GetValueOrDefault()) return;

        AlbumDetailsViewLayout.Save(dialog.GetResultAlbumDetails());
        var tracks = _albums.SelectMany(a => a.Tracks).ToList();
        _ = Populate(tracks);
    }

    #region Templates

    private void TrackRow_OnLoaded(object sender, RoutedEventArgs e)
    {
        var root = (FrameworkElement)sender;
        if (root.Tag is AlbumDetailsViewUserControl_DataTemplate3) return;
        var template = new AlbumDetailsViewUserControl_DataTemplate3
        {
            FileFormatBackgroundConverter = new FileFormatBackgroundConverter()
        };
        template.Initialize(root);
        root.Tag = template;
    }

    private void TrackRow_OnUnloaded(object sender, RoutedEventArgs e)
    {
        var root = (FrameworkElement)sender;
        if (root.Tag is AlbumDetailsViewUserControl_DataTemplate3 template)
        {
            template.Cleanup(root);
            root.Tag = null;
        }
    }

    private void AlbumRow_OnLoaded(object sender, RoutedEventArgs e)
    {
        var root = (FrameworkElement)sender;
        if (root.Tag is AlbumDetailsViewUserControl_DataTemplate4) return;
        var template = new AlbumDetailsViewUserControl_DataTemplate4
        {
            AlbumMarginConverter = new AlbumMarginConverter(),
            BoolToVisibilityConverter = new BooleanToVisibilityConverter()
        };
        template.Initialize(root);
        root.Tag = template;
        if (root.FindName("radListBox1") is RadListBox list && root.DataContext is HeliumDisplayAlbum album)
        {
            _trackLists[list] = album;
        }
    }

    private void AlbumRow_OnUnloaded(object sender, RoutedEventArgs e)
    {
        var root = (FrameworkElement)sender;
        if (root.Tag is AlbumDetailsViewUserControl_DataTemplate4 template)
        {
            template.Cleanup(root);
            root.Tag = null;
        }
        if (root.FindName("radListBox1") is RadListBox list)
        {
            _trackLists.Remove(list);
        }
    }

    private void ExpandButton_OnClick(object sender, RoutedEventArgs e)
    {
        if (((FrameworkElement)sender).DataContext is not HeliumDisplayAlbum album) return;
        album.Expanded = !album.Expanded;
        album.Height = RowsHeight(album);
    }

    /// <summary>A selection in one album clears the others, so the selection stays one block as in the grid.</summary>
    private void TrackList_OnSelectionChanged(object sender, SelectionChangedEventArgs e)
    {
        if (e.AddedItems.Count == 0 || (Keyboard.Modifiers & ModifierKeys.Control) == ModifierKeys.Control) return;
        foreach (var list in _trackLists.Keys.Where(x => !ReferenceEquals(x, sender)))
        {
            list.SelectedItems.Clear();
        }
    }

    /// <summary>A double click plays the album from the clicked track on.</summary>
    private void TrackList_OnMouseDoubleClick(object sender, MouseButtonEventArgs e)
    {
        if (sender is not RadListBox { SelectedItem: HeliumTrack track } list || !_trackLists.TryGetValue(list, out var album)) return;
        var tracks = album.Tracks.SkipWhile(t => !ReferenceEquals(t, track)).ToList();
        ServiceLocator.Instance.PlayQueueBusiness.EnqueueAndPlay(tracks);
    }

    #endregion
}

/// <summary>The album-details column layout (adcolumns3.json): which track fields the rows show, and how wide.</summary>
public static class AlbumDetailsViewLayout
{
    /// <summary>The fields of the row template's text slots 1-24, in slot order.</summary>
    private static readonly string[] SlotNames =
    {
        "Artist", "Title", "Genre", "Length", "CurrentTrack", "FullCd", "Bitrate", "Frequency", "FileType", "Path",
        "Filename", "Custom1", "Custom2", "Custom3", "Custom4", "Custom5", "Custom6", "Custom7", "Custom8", "Custom9",
        "Custom10", "Mood", "Preference", "Situation"
    };

    /// <summary>Shown when no layout is stored: track, artist, title and length.</summary>
    private static readonly string[] DefaultVisible = { "CurrentTrack", "Artist", "Title", "Length" };

    public static List<ColumnItem> Columns { get; private set; } = new();

    /// <summary>Width of the album picture and information column.</summary>
    public static double AlbumInfoWidth { get; private set; } = 160;

    public static void Load()
    {
        var file = TalrofenHelpers.AlbumDetailsColumnsFile;
        if (!File.Exists(file)) TracksPageHelper.CopyDefaultColumnFile(TracklistType.AlbumDetails);
        List<ColumnItem> columns = null;
        if (File.Exists(file))
        {
            try
            {
                columns = JsonSerializer.Deserialize<List<ColumnItem>>(File.ReadAllText(file));
            }
            catch (JsonException ex)
            {
                ServiceLocator.Instance.Log.Warning($"Error loading album details columns. Ex: {ex.Message}");
            }
        }
        Columns = columns ?? SlotNames.Select((name, index) => new ColumnItem
        {
            UniqueName = name,
            ColumnName = name,
            DisplayName = TranslationHelper.GetString(name),
            DisplayIndex = index,
            Visible = DefaultVisible.Contains(name),
            Width = 0
        }).ToList();
    }

    public static void Save(List<ColumnItem> columns)
    {
        Columns = columns;
        File.WriteAllText(TalrofenHelpers.AlbumDetailsColumnsFile, JsonSerializer.Serialize(columns));
    }

    /// <summary>The width of slot <paramref name="index"/> (0-28): its column's width when visible (0 = fit), else nothing.</summary>
    public static GridLength Width(int index)
    {
        if (index < 0 || index >= SlotNames.Length) return new GridLength(0);
        var column = Columns.FirstOrDefault(x => x.UniqueName == SlotNames[index]);
        if (column == null || !column.Visible) return new GridLength(0);
        return column.Width > 0 ? new GridLength(column.Width) : GridLength.Auto;
    }
}

/// <summary>Lossless formats get a green badge, the others none.</summary>
public class FileFormatBackgroundConverter : IValueConverter
{
    private static readonly string[] Lossless = { "FLAC", "WAV", "AIFF", "APE", "WavPack", "ALAC", "DSD", "DSF" };

    public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
    {
        var type = value as string ?? string.Empty;
        return Lossless.Any(x => type.Equals(x, StringComparison.OrdinalIgnoreCase))
            ? Brushes.SeaGreen
            : Brushes.Transparent;
    }

    public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture) =>
        throw new NotSupportedException();
}

/// <summary>An album's top margin (double) as the margin of its track list.</summary>
public class AlbumMarginConverter : IValueConverter
{
    public object Convert(object value, Type targetType, object parameter, CultureInfo culture) =>
        new Thickness(0, value is double top ? top : 0, 0, 0);

    public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture) =>
        throw new NotSupportedException();
}
