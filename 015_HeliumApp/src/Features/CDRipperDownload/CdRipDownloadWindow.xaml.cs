/*
 * Runs a modal wizard that looks up album tag data for ripped CD tracks and writes the chosen
 * result back into the caller's tag editor source. InvokeCdRipDownloader creates the window, calls
 * Init to wire the four pages and their callbacks, then shows it as a dialog. The integer Step
 * selects the visible page. NextButton_OnClick and BackButton_OnClick move Step and then run
 * ChangeStep, which does that page's search or download and ends in UpdateUi to enable the
 * buttons. Step reaching DONE maps the details page tracks onto the original tags and closes with
 * a true DialogResult. Every handler added in Init is removed in PreviewClosed.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using Helium.App.Dialogs;
using Helium.App.Features.CdRipper;
using Helium.App.Features.TagDownloader;
using Helium.App.Features.TagEditor;
using Helium.App.Helpers;
using Helium.App.Infrastructure.Bootstrapper;
using Helium.App.Infrastructure.Commands;
using Helium.App.Models;
using Helium.App.Models.Types;
using Helium.App.UserControls;
using Helium.Downloading;
using HeliumTrack = Helium.App.Models.Types.HeliumTrack;
using Telerik.Windows.Controls;

namespace Helium.App.Features.CDRipperDownload;

public partial class CdRipperDownloadWindow : ImBaseWindow
{
    /// <summary>
    /// Step values in wizard order. Next adds exactly one, so the pages must stay numbered
    /// consecutively. DONE has no page, and TagDownloaderPage returns null for it.
    /// </summary>
    internal class Constants
    {
        public const int SELECT_SOURCE = 0;
        public const int SELECT_INPUT = 1;
        public const int SELECT_RESULT = 2;
        public const int DETAILS = 3;
        public const int DONE = 4;
    }

    /// <summary>
    /// The current download source. Init seeds it, and UpdateUi and ChangeStep replace it whenever
    /// the select-source page has a selection.
    /// </summary>
    private TagDownloaderSource _source;

    private readonly CdRipperDownloadWindowVm _vm = new();
    
    private TagEditorVm OriginalSource { get; set; }
    
    /// <summary>
    /// Delegates are kept in fields so that PreviewClosed removes the same handlers that the
    /// constructor and Init added.
    /// </summary>
    private readonly Action _goNextHandler;
    private readonly Action _goBackHandler;
    private Action _goNextSelectPageHandler;
    private Action _goNextResultsPageHandler;
    private Action _detailsPageCloseWindowHandler;
    private Action<bool> _detailsPageSetBusyHandler;

    /// <summary>
    /// The local filename of the downloader file (if input method is not setup)
    /// </summary>
    private string DownloaderFile { get; set; }
    /// <summary>
    /// Passed unchanged to MapResultToOriginalSource when the wizard finishes.
    /// </summary>
    private int SourceOffset { get; set; }
    private int Step { get; set; }

    public CdRipperDownloadWindow()
    {
        InitializeComponent();
        DataContext = _vm;
        Owner = Application.Current.MainWindow;

        _goNextHandler = OnGoNext;
        _goBackHandler = OnGoBack;
        _vm.GoNextAction += _goNextHandler;
        _vm.GoBackAction += _goBackHandler;
    }

    /// <param name="originalSource">
    /// If input method is setup, this is the whole source.
    /// If not, this is the path
    /// </param>
    public static (bool result, string image) InvokeCdRipDownloader(TagEditorVm originalSource,
        TagDownloaderSource source,
        string downloaderFile, int sourceOffset, bool fromCdRipper, int selectedRowCount, int rowOffset, bool showDownloadTrackLengths)
    {
        // Init must run before ShowDialog, because with DownloadAlwaysUseDiscogs set it already
        // advances past the source page.
        var w = new CdRipperDownloadWindow();
        // If DownloadAlwaysUseDiscogs is on, Init itself advances to the input page before the
        // window is shown.
        w.Init(originalSource, source, downloaderFile, sourceOffset, fromCdRipper, selectedRowCount, rowOffset);

        w.DownloadTrackLengths.Visibility = showDownloadTrackLengths ? Visibility.Visible : Visibility.Collapsed;

        w.ShowDialog();

        // A dialog closed without a result counts as false. The album image is returned only on
        // success, and an empty string otherwise.
        var result = w.DialogResult ?? false;
        return (result, result ? w.DownloadedAlbumImage : "");
    }

    /// <summary>
    /// The picture selected in the details page's track list. It is also handed to the result
    /// mapping at DONE.
    /// </summary>
    public string DownloadedAlbumImage => DetailsPage.EmbeddedTrackEditorUserControl.TrackListControl.ViewModel.SelectedPicture;

    private void Init(TagEditorVm originalSource, TagDownloaderSource source, string downloaderFile, int sourceOffset, bool fromCdRipper, int selectedRowCount, int rowOffset)
    {
        Step = Constants.SELECT_SOURCE;

        OriginalSource = originalSource;
        SourceOffset = sourceOffset;

        _source = source;
        DownloaderFile = downloaderFile;

        _goNextSelectPageHandler = OnGoNextSelectPage;
        SelectSourcePage.GoNextAction += _goNextSelectPageHandler;
        SelectSourcePage.UpdateUiAction += UpdateUi;
        InputSelectPage.UpdateUiAction += UpdateUi;

        InputSelectPage.IsCdRipMode = true;

        InputSelectPage.Init(OriginalSource.Tags, _source, DownloaderFile, fromCdRipper);

        ResultsPage.Init(_source, DownloaderFile, originalSource);

        // Uses the first tag's database id, or -1 when there are no tags. Compare mode is enabled
        // only when that id resolves to a cached track and the track's album is also cached.
        var trackId = OriginalSource != null && OriginalSource.Tags.Any() ? OriginalSource.Tags.First().DatabaseId : -1;
        HeliumTrack track = ServiceLocator.Instance.TracksCache.GetById(trackId);
        var album = track != null ? ServiceLocator.Instance.AlbumCache.GetById(track.AlbumId) : null;

        if (album != null)
            ResultsPage.SetCompareMode(album.AlbumId);

        ResultsPage.UpdateUiAction += UpdateUi;
        _goNextResultsPageHandler = OnGoNextResultsPage;
        ResultsPage.GoNextAction += _goNextResultsPageHandler;

        // Details are prepared from the tags now, but actual downloading waits until ChangeStep
        // reaches DETAILS.
        DetailsPage.InitFromTags(OriginalSource.Tags, _source, DownloaderFile, selectedRowCount, rowOffset);
        _detailsPageCloseWindowHandler = OnDetailsPageCloseWindow;
        DetailsPage.CloseWindowAction += _detailsPageCloseWindowHandler;
        _detailsPageSetBusyHandler = OnDetailsPageSetBusy;
        DetailsPage.SetBusyAction += _detailsPageSetBusyHandler;

        var alwaysUseDiscogs = HeliumGlobal.Instance.DownloadAlwaysUseDiscogs;
        if (alwaysUseDiscogs)
        {
            SelectSourcePage.SelectDiscogs();
            // Behaves like a user clicking Next, so Step becomes SELECT_INPUT and ChangeStep
            // applies the Discogs source to the input page.
            NextButton_OnClick(NextButton, new RoutedEventArgs());
        }
    }

    /// <summary>
    /// Reached from the view model's NextCommand. Checking the button state and the page's
    /// CanGoNext keeps the command from advancing when the visible Next button could not.
    /// </summary>
    private void OnGoNext()
    {
        if (NextButton.IsEnabled && TagDownloaderPage.CanGoNext())
        {
            NextButton_OnClick(null, new RoutedEventArgs());
        }
    }

    private void OnGoBack()
    {
        if (BackButton.IsEnabled && TagDownloaderPage.CanGoBack())
        {
            BackButton_OnClick(null, new RoutedEventArgs());
        }
    }

    private void OnGoNextSelectPage()
    {
        NextButton_OnClick(null, new RoutedEventArgs());
    }

    /// <summary>
    /// Unlike the select-source callback, this one advances only when the results page reports it
    /// can go next.
    /// </summary>
    private void OnGoNextResultsPage()
    {
        if (ResultsPage.CanGoNext())
        {
            NextButton_OnClick(NextButton, new RoutedEventArgs());
        }
    }

    /// <summary>
    /// Closes successfully straight from the details page. This does not run the
    /// MapResultToOriginalSource step that Next performs at DONE.
    /// </summary>
    private void OnDetailsPageCloseWindow()
    {
        DialogResult = true;
        Close();
    }

    private void OnDetailsPageSetBusy(bool state)
    {
        BusyIndicator.IsBusy = state;
    }

    /// <summary>
    /// First pulls the latest source and file from the select-source page into both later pages.
    /// Then it lets the current page's CanGoBack and CanGoNext decide the buttons. Outside steps 0
    /// to 3, both buttons are disabled.
    /// </summary>
    private void UpdateUi()
    {
        if (SelectSourcePage.SelectedSource != null)
        {
            _source = SelectSourcePage.SelectedSource.DownloadSourceType;
            DownloaderFile = SelectSourcePage.SelectedSource.Filename;
        }

        ResultsPage.UpdateSource(_source, DownloaderFile);
        DetailsPage.UpdateSource(_source, DownloaderFile);

        var currentPage = TagDownloaderPage;

        if (currentPage == null)
        {
            BackButton.IsEnabled = false;
            NextButton.IsEnabled = false;
            return;
        }

        BackButton.IsEnabled = currentPage.CanGoBack();
        NextButton.IsEnabled = currentPage.CanGoNext();
    }

    private ITagDownloaderPage? TagDownloaderPage => Step switch
    {
        Constants.SELECT_SOURCE => SelectSourcePage,
        Constants.SELECT_INPUT => InputSelectPage,
        Constants.SELECT_RESULT => ResultsPage,
        Constants.DETAILS => DetailsPage,
        _ => null
    };

    private async void BackButton_OnClick(object sender, RoutedEventArgs e)
    {
        // From details page: make use of "HasMoreThanOneResult" to determine where to go
        if (Step == Constants.DETAILS)
        {
            // The results page may have been skipped on the way forward, so Back returns to it
            // only when there was more than one result to choose from.
            Step = ResultsPage.HasMoreThanOneResult() ? Constants.SELECT_RESULT : Constants.SELECT_INPUT;
        }
        else
        {
            // Decrease
            Step--;

            // From select result page:
            // - Always go back to "input select" page,
            // that way the user doesn't have to type in the album name again.
            if (Step == Constants.SELECT_RESULT && InputSelectPage.Payload.Mode is TrackDownloadMode.DiscogsAlbum
                    or TrackDownloadMode.MusicBrainzAlbum)
            {
                Step = Constants.SELECT_INPUT;
            }
        }

        await ChangeStep();
    }

    private async void NextButton_OnClick(object sender, RoutedEventArgs e)
    {
        Step++;

        // Step 3 plus one reaches DONE. The window closes here instead of showing a page.
        if (Step == Constants.DONE)
        {
            // Map the updated details page tracks to the source tags.
            if (DetailsPage?.EmbeddedTrackEditorUserControl?.TrackListControl?.TracksViewModel == null)
                return;

            CdRipperDownloadHelpers.MapResultToOriginalSource(
                DetailsPage.EmbeddedTrackEditorUserControl.TrackListControl.TracksViewModel, OriginalSource,
                SourceOffset, DownloadedAlbumImage, DownloadTrackLengthsFunc
            );

            DialogResult = true;
            Close();
            return;
        }

        await ChangeStep();
    }

    private bool DownloadTrackLengthsFunc
    {
        get
        {
            // A hidden checkbox always means no track lengths. A visible checkbox with an
            // indeterminate state also counts as false.
            if (DownloadTrackLengths.Visibility != Visibility.Visible)
                return false;

            return DownloadTrackLengths.IsChecked ?? false;
        }
    }

    private void CancelButton_Click(object sender, RoutedEventArgs e)
    {
        DialogResult = false;
        Close();
    }

    /// <summary>
    /// A 1-based CD number, or -1 while no CD has been chosen. It is reset on entering the input
    /// and results steps, and it is read when downloading details.
    /// </summary>
    private int _selectedCd = -1;

    /// <summary>
    /// Offers the labels "1" through totalCDs and converts the chosen index back to a CD number.
    /// With totalCDs 3 the list is "1","2","3", and picking "2" at index 1 returns 2.
    /// </summary>
    private int SelectCd(int totalCDs)
    {
        var list = new List<string>();
        for (var i = 1; i <= totalCDs; i++)
        {
            list.Add(i.ToString());
        }

        return SelectComboItemWindow.SelectComboItem(list, TranslationHelper.GetString("SelectCd"), this) + 1;
    }

    private void ShowStepUi()
    {
        SelectSourcePage.Visibility = Step == Constants.SELECT_SOURCE ? Visibility.Visible : Visibility.Collapsed;
        InputSelectPage.Visibility = Step == Constants.SELECT_INPUT ? Visibility.Visible : Visibility.Collapsed;
        ResultsPage.Visibility = Step == Constants.SELECT_RESULT ? Visibility.Visible : Visibility.Collapsed;
        DetailsPage.Visibility = Step == Constants.DETAILS ? Visibility.Visible : Visibility.Collapsed;

        // These are translation keys. The last page shows Finish because the next click reaches
        // DONE.
        var nextButtonText = Step == Constants.DETAILS ? "Finish" : "NextArrow";
        NextButton.Content = TranslationHelper.GetString(nextButtonText);
    }

    private async Task ChangeStep()
    {
        ShowStepUi();

        // Both buttons stay disabled during the step's async work. UpdateUi at the end sets them
        // again from the current page.
        NextButton.IsEnabled = false;
        BackButton.IsEnabled = false;

        switch (Step)
        {
            case Constants.SELECT_SOURCE:
                break;
            case Constants.SELECT_INPUT:
            {
                _selectedCd = -1;

                var selectedSource = SelectSourcePage.SelectedSource;
                if (selectedSource != null)
                {
                    _source = selectedSource.DownloadSourceType;
                    DownloaderFile = selectedSource.Filename;
                    InputSelectPage.UpdateSource(_source, DownloaderFile);
                }

                break;
            }
            case Constants.SELECT_RESULT:
            {
                _selectedCd = -1;

                BusyIndicator.IsBusy = true;

                ResultsPage.PreviewShown = false;
                await ResultsPage.PerformSearch(InputSelectPage.Payload);

                BusyIndicator.IsBusy = false;

                // The original tag count goes to ShouldSelectCd. When a CD must be chosen, the
                // user picks it and the wizard advances straight to the details step without
                // showing the result grid.
                var (shouldSelectCd, maxCount) = ResultsPage.ShouldSelectCd(OriginalSource.Tags.Count);
                
                if (shouldSelectCd)
                {
                    _selectedCd = SelectCd(maxCount);
                    NextButton_OnClick(null, new RoutedEventArgs());
                }
                else if (ResultsPage.ShouldSkipPage)
                {
                    NextButton_OnClick(null, new RoutedEventArgs());
                }
                else
                {
                    ResultsPage.ShowResultGrid();
                }

                break;
            }
            case Constants.DETAILS:
            {
                BusyIndicator.IsBusy = true;

                // First, pre-download the album if not element is selected.
                if (_selectedCd == -1)
                {
                    await ResultsPage.PredownloadSelectedAlbum();

                    // Sometimes we select the CD after we get the album.
                    var (shouldSelectCd, maxCount) = ResultsPage.ShouldSelectCd(OriginalSource.Tags.Count);
                    if (shouldSelectCd)
                    {
                        _selectedCd = SelectCd(maxCount);
                    }
                }

                var previewShown = ResultsPage.PreviewShown;
                DetailsPage.PreviewShown = previewShown;

                // Passes the chosen result id, the CD number (-1 when none), and the selected
                // album to the details page.
                await DetailsPage.DownloadDetails(ResultsPage.SelectedId, _selectedCd, true, ResultsPage.SelectedAlbum);

                BusyIndicator.IsBusy = false;
                break;
            }
        }

        UpdateUi();
    }

    private void ImBaseWindow_Loaded(object sender, RoutedEventArgs e)
    {
        GeneralAppHelpers.RestoreWindowState(this, this.GetType().Name);

        // Force UI update because pressing "next" is what enables these buttons
        InputSelectPage.UpdateUiAction?.Invoke();
    }

    private void ImBaseWindow_PreviewClosed(object sender, WindowPreviewClosedEventArgs e)
    {
        SelectSourcePage.GoNextAction -= _goNextSelectPageHandler;
        SelectSourcePage.UpdateUiAction -= UpdateUi;
        InputSelectPage.UpdateUiAction -= UpdateUi;
        ResultsPage.UpdateUiAction -= UpdateUi;
        ResultsPage.GoNextAction -= _goNextResultsPageHandler;
        DetailsPage.CloseWindowAction -= _detailsPageCloseWindowHandler;
        DetailsPage.SetBusyAction -= _detailsPageSetBusyHandler;
        _vm.GoNextAction -= _goNextHandler;
        _vm.GoBackAction -= _goBackHandler;
        // Releases the tags held by the embedded editor after all callbacks are detached. The
        // window state is then saved under the type name that the Loaded handler restores from.
        DetailsPage.EmbeddedTrackEditorUserControl.ClearTagsFromMemory();

        GeneralAppHelpers.SaveWindowState(this, this.GetType().Name);
    }
}
