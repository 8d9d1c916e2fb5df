using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using Helium.App.Dal.Interfaces;
using Helium.App.Infrastructure.Bootstrapper;
using Helium.App.Models.Helpers;
using Helium.App.Models.Types;
using Helium.App.Types;
using Helium.Downloading;
using BrateRix.Abstractions.Entities;


namespace Helium.App.Features.TagDownloader;

/// <summary>
/// Interaction logic for the source-aware input form. Each TagDownloaderSource
/// decides whether Artist/Album, Barcode and/or CatalogNumber are available.
/// The wizard drives the form through Init(...) and UpdateSource(...).
/// </summary>
public partial class TagDownloaderInputUserControl : UserControl, ITagDownloaderPage
{
    private readonly TagDownloaderInputViewModel _vm = new TagDownloaderInputViewModel();
    private TagDownloaderSource Source { get; set; }
    private string DownloaderFile { get; set; }

    public bool IsCdRipMode { get; set; }

    public TagDownloaderInputUserControl()
    {
        InitializeComponent();
        DataContext = _vm;
    }

    public Action UpdateUiAction { get; set; }

    public bool CanGoNext()
    {
        // Manual mode needs both artist and album; either one empty keeps Next disabled.
        if (RbManual.IsChecked == true)
        {
            var unknownArtist = string.IsNullOrEmpty(TbArtist.Text);
            var unknownAlbum = string.IsNullOrEmpty(TbAlbum.Text);

            return !unknownArtist && !unknownAlbum;
        }

        if (RbBarcode.IsChecked == true)
        {
            return !string.IsNullOrEmpty(TbBarcode.Text);
        }

        // If no radio button is checked at all, Next stays disabled.
        return RbCatNo.IsChecked == true && !string.IsNullOrEmpty(TbCatNo.Text);
    }

    /// <summary>
    /// Back is offered only when the page is hosted by the CD-ripper wizard.
    /// </summary>
    public bool CanGoBack() => IsCdRipMode;

    public PluginAlbumInformation SelectedAlbum => null;


    record TrackDownloaderInput(string Artist, string Album, string Barcode, string CatalogNumber, string Path);

    /// <summary>
    /// Fills the artist/album/barcode/catalog inputs from the selected files and
    /// pushes the source and downloader filter through to the inner
    /// <see cref="TagDownloaderInputViewModel"/>.
    /// </summary>
    public void Init(IMFileList files, TagDownloaderSource source, string downloaderFile, bool fromCdRipper)
    {
        var trackData = GetOptimalInputData(files);

        Source = source;
        DownloaderFile = downloaderFile;

        TbArtist.Text = trackData.Artist;
        TbAlbum.Text = trackData.Album;
        TbBarcode.Text = trackData.Barcode;
        TbCatNo.Text = trackData.CatalogNumber;
        TbPath.Text = trackData.Path;
        PathRow.Visibility = fromCdRipper ? Visibility.Collapsed : Visibility.Visible;

        // Enables only the search modes the current source supports; it runs after the text boxes
        // are filled, so prefill never depends on support.
        _vm.Init(Source, DownloaderFile);

        // Typing in the cat number box selects RbCatNo, otherwise the value
        // would be ignored by Payload.
        TbCatNo.TextChanged += TbCatNo_TextChanged;
    }

    /// <summary>
    /// Identical to <see cref="Init(IMFileList, TagDownloaderSource, string, bool)"/>
    /// but takes the track collection the CD-ripper wizard pages share directly.
    /// </summary>
    public void Init(ObservableCollection<TagItem> tags, TagDownloaderSource source, string downloaderFile, bool fromCdRipper)
    {
        var trackData = GetOptimalInputData(tags);

        Source = source;
        DownloaderFile = downloaderFile;

        TbArtist.Text = trackData.Artist;
        TbAlbum.Text = trackData.Album;
        TbBarcode.Text = trackData.Barcode;
        TbCatNo.Text = trackData.CatalogNumber;
        TbPath.Text = trackData.Path;
        PathRow.Visibility = fromCdRipper ? Visibility.Collapsed : Visibility.Visible;

        _vm.Init(Source, DownloaderFile);

        // Each Init call adds the handler again, so a second Init on the same instance runs it
        // twice per keystroke.
        TbCatNo.TextChanged += TbCatNo_TextChanged;
    }

    /// <summary>
    /// Re-applies the source filter without touching the artist/album text.
    /// </summary>
    public void UpdateSource(TagDownloaderSource source, string downloaderFile)
    {
        Source = source;
        DownloaderFile = downloaderFile;
        // Only the availability flags change; a radio button checked for a now-unsupported mode
        // stays checked.
        _vm.Init(Source, DownloaderFile);
    }

    #region Prefill helpers

    private static (string Artist, string Album, string Barcode, string CatalogNumber, string Path)
        GetUniqueData(List<HeliumTrack> tracks)
    {
        // Null or empty input yields all-empty fields, so every mode starts with nothing to search
        // on.
        if (tracks is null || tracks.Count == 0)
        {
            return (string.Empty, string.Empty, string.Empty, string.Empty, string.Empty);
        }

        try
        {
            // Only the artist list is materialised, because its Count decides between a single
            // artist and "Various".
            var artists = tracks.Select(x => x.Artist).Distinct().ToList();
            var albums = tracks.Select(x => x.Album).Distinct();
            var isrcs = tracks.Select(x => x.Isrc).Distinct();
            var catNo = tracks.Select(x => x.CatalogNumber).Distinct();

            // Two distinct artists, e.g. "A" and "B", prefill "Various"; album, ISRC and catalogue
            // number take the first distinct value without such a check.
            var artist = artists.Count > 1 ? "Various" : artists.First();
            var album = albums.First();
            // The first track's ISRC fills the barcode box.
            var isrc = isrcs.First();
            var cat = catNo.First();
            // Path comes from the first track only.
            var path = tracks.First().Path;

            return (artist, album, isrc, cat, path);
        }
        catch
        {
            return (string.Empty, string.Empty, string.Empty, string.Empty, string.Empty);
        }
    }

    private static TrackDownloaderInput GetOptimalInputData(IMFileList files)
    {
        var cache = ServiceLocator.Instance.TracksCache;

        var tracks = new List<HeliumTrack>();

        // Files not found in the cache are skipped, so the prefill uses only cached tracks.
        foreach (var file in files.FileList)
        {
            var track = cache.GetById(file.DatabaseId);
            if (track is not null)
            {
                tracks.Add(track);
            }
        }

        var (artist, album, barcode, catalogNumber, path) = GetUniqueData(tracks);

        return new TrackDownloaderInput(artist, album, barcode, catalogNumber, path);
    }

    private static TrackDownloaderInput GetOptimalInputData(ObservableCollection<TagItem> tags)
    {
        var tracks = new List<HeliumTrack>();

        foreach (var tag in tags)
        {
            var track = new HeliumTrack
            {
                Album = tag.Album,
                Title = tag.Title,
                Artist = tag.Artist,
                CatalogNumber = tag.CatalogNumber,
                Isrc = tag.Isrc,
                Path = Path.GetDirectoryName(tag.Filename)
            };

            tracks.Add(track);
        }

        var (artist, album, barcode, catalogNumber, path) = GetUniqueData(tracks);

        return new TrackDownloaderInput(artist, album, barcode, catalogNumber, path);
    }

    #endregion

    /// <summary>
    /// Builds the <see cref="TrackDownloadPayload"/> from the selected radio
    /// button (<see cref="RbManual"/>, <see cref="RbBarcode"/>,
    /// <see cref="RbCatNo"/>) plus the text boxes the user has filled in.
    /// </summary>
    public TrackDownloadPayload Payload
    {
        get
        {
            // Artist/album is the fallback when neither barcode nor catalogue number is checked,
            // even if manual is not checked.
            var mode = TrackDownloadMode.ArtistAlbum;

            if (RbBarcode.IsChecked == true)
            {
                mode = TrackDownloadMode.Barcode;
            }
            else if (RbCatNo.IsChecked == true)
            {
                mode = TrackDownloadMode.CatalogNumber;
            }

            // All four texts are always passed, whatever the mode.
            return new TrackDownloadPayload(
                mode,
                TbArtist.Text,
                TbAlbum.Text,
                TbBarcode.Text,
                TbCatNo.Text);
        }
    }

    /// <summary>
    /// When the manual option is checked or unchecked, let the host
    /// re-evaluate Next.
    /// </summary>
    private void RbManual_Checked(object sender, RoutedEventArgs e)
    {
        UpdateUiAction?.Invoke();
    }

    /// <summary>
    /// Typing into the cat-no box automatically selects the cat-no radio
    /// button so the user never has to click both the radio and the textbox.
    /// </summary>
    private void TbCatNo_TextChanged(object sender, TextChangedEventArgs e)
    {
        // Setting IsChecked clears the other radio buttons in the InputMode group.
        RbCatNo.IsChecked = true;
        UpdateUiAction?.Invoke();
    }

    /// <summary>
    /// Shared by the artist, album and barcode boxes, so any edit there re-evaluates Next.
    /// </summary>
    private void TbArtist_TextChanged(object sender, TextChangedEventArgs e)
    {
        UpdateUiAction?.Invoke();
    }
}
