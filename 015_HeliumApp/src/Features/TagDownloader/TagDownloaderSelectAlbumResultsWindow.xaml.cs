/*
 * A dialog that shows album search results for a download payload, with a counter label naming the
 * artist, album and track count. It closes with DialogResult true when the embedded results
 * control signals next or OK is clicked. Callers construct it, call Populate with the results,
 * then show it. Loaded restores the saved window state and accepts an exact match at once, and
 * closing saves that state.
 */
using System.Collections.Generic;
using System.Text;
using System.Windows;

using Helium.App.UserControls;
using Helium.App.Helpers;
using Helium.Downloading;
using BrateRix.Abstractions.Entities;


namespace Helium.App.Features.TagDownloader;

public partial class TagDownloaderSelectAlbumResultsWindow
{
    public TagDownloaderSelectAlbumResultsWindow(TrackDownloadPayload payload, int sourceAlbumId)
    {
        Payload = payload;
        SourceAlbumId = sourceAlbumId;

        InitializeComponent();

        Owner = Application.Current.MainWindow!;
    }

    /// <summary>
    /// Download payload whose artist and album are shown in the result
    /// counter label.
    /// </summary>
    private TrackDownloadPayload Payload { get; }

    /// <summary>
    /// Label tail rendered next to the result counter when non-empty.
    /// </summary>
    private string Label { get; }

    /// <summary>
    /// Album id opened by the View Album button.
    /// </summary>
    private int SourceAlbumId { get; }

    public void Populate(int trackCount, List<PluginTrackSearchResult> results)
    {
        // Loaded invokes this handler for an exact match, so Populate has to run before the window
        // is shown.
        SelectResults.GoNextAction += () =>
        {
            DialogResult = true;
            Close();
        };

        // The results control is always set up for Discogs, with an empty downloader file.
        var source = TagDownloaderSource.Discogs;
        SelectResults.Init(source, string.Empty, null);

        var sb = new StringBuilder();
        // With artist "A", album "B" and trackCount 12, this gives the translated ResultsFor text
        // followed by ": A - B, 12 tracks."
        sb.Append($"{TranslationHelper.GetString("ResultsFor")}: {Payload.Artist} - {Payload.Album}, {trackCount} tracks.");

        if (!string.IsNullOrEmpty(Label))
        {
            sb.Append($" ({Label})");
        }

        SelectResults.SelectResultsLabel.Text = sb.ToString();

        SelectResults.UpdateViewModel(results);
    }

    private void ImBaseWindow_Loaded(object sender, RoutedEventArgs e)
    {
        GeneralAppHelpers.RestoreWindowState(this, GetType().Name);

        if (SelectResults.HasExactMatch)
        {
            // An exact match is accepted straight away.
            SelectResults.GoNextAction.Invoke();
        }

        SelectResults.ShowResultGrid();
    }

    private void PreviewButton_Click(object sender, RoutedEventArgs e)
    {
        SelectResults.PreviewSelected();
    }

    private void Ok_Click(object sender, RoutedEventArgs e)
    {
        DialogResult = true;
        Close();
    }

    private void ImBaseWindow_PreviewClosed(object? sender, Telerik.Windows.Controls.WindowPreviewClosedEventArgs e)
    {
        // The state is saved under the type name, the same key Loaded uses to restore it.
        GeneralAppHelpers.SaveWindowState(this, GetType().Name);
    }

    private void ViewHeliumAlbum_Click(object sender, RoutedEventArgs e)
    {
        ViewHeliumAlbumWindow.ViewAlbum(SourceAlbumId);
    }
}
