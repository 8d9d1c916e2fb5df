/*
 * Runs a four-page wizard that picks a tag source, gathers input, searches for album results and
 * downloads details. When it finishes, it writes the chosen result back into the tag editor model
 * it was given. The integer Step selects the visible page: ShowStepUi toggles visibility,
 * ChangeStep does each page's loading work, and UpdateUi syncs the source and file choice and the
 * Back/Next button states. Init must run before any navigation, since it wires the page events
 * that UnsubscribeEvents later removes. The source, downloader file and chosen disc number are
 * shared state that the steps read and reset.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using Helium.App.Dialogs;
using Helium.App.Features.CdRipper;
using Helium.App.Features.TagDownloader;
using Helium.App.Features.TagEditor;
using Helium.App.Helpers;
using Helium.App.Infrastructure.Bootstrapper;
using Helium.App.Models;
using Telerik.Windows.Controls;

namespace Helium.App.Features.CDRipperDownload;

public partial class CdRipDownloadContainerUserControl
{
    /// <summary>
    /// Invoked with true when the wizard completes or the details page asks to close, and with
    /// false on cancel.
    /// </summary>
    public Action<bool>? CloseWindowAction { get; set; }
    /// <summary>
    /// Only evaluated when the final step is reached; a null function counts as false.
    /// </summary>
    public Func<bool>? DownloadTrackLengthFunc { get; set; }

    /// <summary>
    /// Step numbers for the wizard pages.
    /// </summary>
    internal class Constants {
		/// <summary>
		/// Next and Back move by incrementing and decrementing Step, so these values must stay
		/// consecutive; DONE is one past the last page, so TagDownloaderPage yields null for it.
		/// </summary>
		public const int SELECT_SOURCE = 0;
		public const int SELECT_INPUT = 1;
		public const int SELECT_RESULT = 2;
		public const int DETAILS = 3;
		public const int DONE = 4;
	}

	private readonly CdRipperDownloadWindowVm _vm = new();

	private TagDownloaderSource _source;
	private TagEditorVm? OriginalSource { get; set; }
	/// <summary>
	/// -1 means no disc chosen; otherwise a 1-based disc number from SelectCd.
	/// </summary>
	private int _selectedCd = -1;
	private string? DownloaderFile { get; set; }
	private int SourceOffset { get; set; }
	private int Step { get; set; }
	/// <summary>
	/// Kept as fields so that UnsubscribeEvents removes the same delegate instances that were
	/// added.
	/// </summary>
	private readonly Action _goNextHandler;
	private readonly Action _goBackHandler;
	private Action? _goNextSelectPageHandler;
	private Action? _goNextResultsPageHandler;
	private Action? _detailsPageCloseWindowHandler;
	private Action<bool>? _detailsPageSetBusyHandler;
	private RadWindow? _ownerWindow;

	public string DownloadedAlbumImage => DetailsPage.EmbeddedTrackEditorUserControl.TrackListControl.ViewModel.SelectedPicture;

	public CdRipDownloadContainerUserControl() {
        InitializeComponent();
        DataContext = _vm;
		// Store handlers for cleanup
		_goNextHandler = OnGoNext;
		_goBackHandler = OnGoBack;
        // Use named handlers
        _vm.GoNextAction += _goNextHandler;
        _vm.GoBackAction += _goBackHandler;
	}

	/// <summary>
	/// OriginalSource.Tags is dereferenced without a null check, so originalSource must not be
	/// null.
	/// </summary>
	public void Init(TagEditorVm originalSource, TagDownloaderSource source, string downloaderFile, int sourceOffset, bool fromCdRipper, int selectedRowCount, int rowOffset, RadWindow owner, Func<bool>? downloadTrackLengthFunc) {
		Step = Constants.SELECT_SOURCE;
		OriginalSource = originalSource;
		SourceOffset = sourceOffset;
		_source = source;
		DownloaderFile = downloaderFile;
		_ownerWindow = owner;
		DownloadTrackLengthFunc = downloadTrackLengthFunc;
        // Select source setup
        // Store handlers for cleanup
        _goNextSelectPageHandler = OnGoNextSelectPage;
        SelectSourcePage.GoNextAction += _goNextSelectPageHandler;
		SelectSourcePage.UpdateUiAction += UpdateUi;

		// Input select setup
		InputSelectPage.UpdateUiAction += UpdateUi;
		InputSelectPage.IsCdRipMode = true;
		InputSelectPage.Init(OriginalSource.Tags, _source, DownloaderFile, fromCdRipper);

		// Result setup
		ResultsPage.Init(_source, DownloaderFile, originalSource);
		// With no tags the lookup uses id -1; compare mode is enabled only when the first tag's
		// track and its album are both found in the caches.
		int currentTrackId = OriginalSource?.Tags.Any() == true ? OriginalSource.Tags.First().DatabaseId : -1;
		var track = ServiceLocator.Instance.TracksCache.GetById(currentTrackId);
		var currentAlbum = track != null ? ServiceLocator.Instance.AlbumCache.GetById(track.AlbumId) : null;
		if (currentAlbum != null) {
			ResultsPage.SetCompareMode(currentAlbum.AlbumId);
		}
		ResultsPage.UpdateUiAction += UpdateUi;
		// Store handlers for cleanup
		_goNextResultsPageHandler = OnGoNextResultsPage;
		ResultsPage.GoNextAction += _goNextResultsPageHandler;

		// Details page setup
		DetailsPage.InitFromTags(OriginalSource.Tags, _source, DownloaderFile, selectedRowCount, rowOffset);
		// Store handlers for cleanup
		_detailsPageCloseWindowHandler = OnDetailsPageCloseWindow;
		DetailsPage.CloseWindowAction += _detailsPageCloseWindowHandler;
		_detailsPageSetBusyHandler = OnDetailsPageSetBusy;
		DetailsPage.SetBusyAction += _detailsPageSetBusyHandler;

        // Check if we should use discogs directly
        if (HeliumGlobal.Instance.DownloadAlwaysUseDiscogs)
        {
            SelectSourcePage.SelectDiscogs();
            // Advancing here moves Step from 0 to 1, so ChangeStep reads the source just selected.
            NextButton_OnClick(NextButton, new RoutedEventArgs());
        }
    }

    /// <summary>
    /// Wired to the view model's actions; it only advances when the current page allows it,
    /// matching the enabled state of the button.
    /// </summary>
    private void OnGoNext()
    {
        if (TagDownloaderPage.CanGoNext())
        {
            NextButton_OnClick(null, new RoutedEventArgs());
        }
    }

    private void OnGoBack()
    {
        if (TagDownloaderPage.CanGoBack())
        {
            BackButton_OnClick(null, new RoutedEventArgs());
        }
    }

    /// <summary>
    /// Unlike OnGoNext, this advances without asking the page's CanGoNext.
    /// </summary>
    private void OnGoNextSelectPage()
    {
        NextButton_OnClick(null, new RoutedEventArgs());
    }

    private void OnGoNextResultsPage()
    {
        if (ResultsPage.CanGoNext())
        {
            NextButton_OnClick(NextButton, new RoutedEventArgs());
        }
    }

    private void OnDetailsPageCloseWindow()
    {
        CloseWindowAction?.Invoke(true);
    }

    private void OnDetailsPageSetBusy(bool state)
    {
        BusyIndicator.IsBusy = state;
    }

    /// <summary>
    /// Pushes the select page's current choice to the results and details pages even when the user
    /// is on a later step; at DONE, or with no current page, both buttons are disabled.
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

        if (TagDownloaderPage is not { } page) {
            BackButton.IsEnabled = false;
            NextButton.IsEnabled = false;
        }
        else {
            BackButton.IsEnabled = page.CanGoBack();
            NextButton.IsEnabled = page.CanGoNext();
        }
	}

    private ITagDownloaderPage? TagDownloaderPage
    {
        get
        {
            return Step switch
            {
                Constants.SELECT_SOURCE => SelectSourcePage,
                Constants.SELECT_INPUT => InputSelectPage,
                Constants.SELECT_RESULT => ResultsPage,
                Constants.DETAILS => DetailsPage,
                _ => null
            };
        }
    }

    /// <summary>
    /// From details, it returns to results only when more than one result exists, otherwise to
    /// input: Step 3 with one result becomes 1. Other steps decrement, but landing on results in
    /// File or FileMetadata mode skips back to input.
    /// </summary>
    private async void BackButton_OnClick(object? sender, RoutedEventArgs e)
    {
        if (Step == Constants.DETAILS) {
            Step = ResultsPage.HasMoreThanOneResult() ? Constants.SELECT_RESULT : Constants.SELECT_INPUT;
        }
        else {
            Step--;
            if (Step == Constants.SELECT_RESULT) {
                // If using file mode or metadata mode, we must regen results, so skip the choose result page
                if (InputSelectPage.Payload.Mode is Downloading.TrackDownloadMode.File or Downloading.TrackDownloadMode.FileMetadata) {
                    Step = Constants.SELECT_INPUT;
                }
            }
        }

        await ChangeStep();
    }

	/// <summary>
	/// Reaching DONE (Next pressed on details, 3 becomes 4) maps the track list, offset and picture
	/// into OriginalSource and closes with true without calling ChangeStep.
	/// </summary>
	private async void NextButton_OnClick(object? sender, RoutedEventArgs e)
    {
        Step++;
        if (Step == Constants.DONE)
        {
			// Update tag editor with result and download track lengths if required
			CdRipperDownloadHelpers.MapResultToOriginalSource(DetailsPage.EmbeddedTrackEditorUserControl.TrackListControl.TracksViewModel, OriginalSource!, SourceOffset, DownloadedAlbumImage, DownloadTrackLengthFunc?.Invoke() ?? false);
            CloseWindowAction?.Invoke(true);
            return;
        }

        await ChangeStep();
    }

    private void CancelButton_Click(object sender, RoutedEventArgs e)
    {
        CloseWindowAction?.Invoke(false);
    }

    /// <summary>
    /// The combo returns a zero-based index, so +1 gives the disc number: with totalCDs 3, picking
    /// "3" returns index 2 and this yields 3.
    /// </summary>
    private int SelectCd(int totalCDs)
    {
        List<string> cds = new();
        for (int i = 1; i <= totalCDs; i++) {
            cds.Add(i.ToString());
        }
        return SelectComboItemWindow.SelectComboItem(cds, TranslationHelper.GetString("SelectCd"), _ownerWindow) + 1;
    }

    private void ShowStepUi()
    {
        SelectSourcePage.Visibility = Step == Constants.SELECT_SOURCE ? Visibility.Visible : Visibility.Collapsed;
        InputSelectPage.Visibility = Step == Constants.SELECT_INPUT ? Visibility.Visible : Visibility.Collapsed;
        ResultsPage.Visibility = Step == Constants.SELECT_RESULT ? Visibility.Visible : Visibility.Collapsed;
        DetailsPage.Visibility = Step == Constants.DETAILS ? Visibility.Visible : Visibility.Collapsed;
        // On details the next click completes the wizard, hence the Finish label.
        var translation = Step == Constants.DETAILS ? "Finish" : "NextArrow";
        NextButton.Content = TranslationHelper.GetString(translation);
    }

	private async Task ChangeStep()
	{
		ShowStepUi();
		switch (Step) {
			case Constants.SELECT_INPUT: // Select input (radio) page
				// Entering either of these steps clears any earlier disc choice so that a stale
				// disc number is not reused.
				_selectedCd = -1;
				var selectedSource = SelectSourcePage.SelectedSource;
				// The null-forgiving operator assumes a source was chosen before leaving the first
				// page.
				_source = selectedSource!.DownloadSourceType;
				DownloaderFile = selectedSource.Filename;
				InputSelectPage.UpdateSource(_source, DownloaderFile);
				break;

			case Constants.SELECT_RESULT: // Result select
				_selectedCd = -1;
				BusyIndicator.IsBusy = true;
				// Results come from PerformSearch using the payload built on the input page.
				ResultsPage.PreviewShown = false; // Online preview is not displayed for this page
				await ResultsPage.PerformSearch(InputSelectPage.Payload, true, "");
				BusyIndicator.IsBusy = false;

				// If a disc must be chosen, the user picks one and the wizard advances straight to
				// details with _selectedCd set; otherwise it may skip the grid entirely or show
				// it.
				var (autoNext, totalCDs) = ResultsPage.ShouldSelectCd(OriginalSource!.Tags.Count);
				if (autoNext) {
					_selectedCd = SelectCd(totalCDs);
					NextButton_OnClick(null, new RoutedEventArgs());
				}
				else if (ResultsPage.ShouldSkipPage) {
					NextButton_OnClick(null, new RoutedEventArgs());
				}
				else {
					ResultsPage.ShowResultGrid();
				}
				break;

			case Constants.DETAILS: // Details
				BusyIndicator.IsBusy = true;
				// When no disc was chosen yet, for example after picking from the grid, the
				// selected album is predownloaded so the disc question can be asked here instead.
				if (_selectedCd == -1) {
					await ResultsPage.PredownloadSelectedAlbum(true);
					(autoNext, totalCDs) = ResultsPage.ShouldSelectCd(OriginalSource!.Tags.Count);
					if (autoNext) {
						_selectedCd = SelectCd(totalCDs);
					}
				}
				DetailsPage.PreviewShown = ResultsPage.PreviewShown;
				// Passes -1 as the disc when none was needed.
				await DetailsPage.DownloadDetails(ResultsPage.SelectedId, _selectedCd, true, ResultsPage.SelectedAlbum);
				BusyIndicator.IsBusy = false;
				break;
		}

		// Runs after the step's work so the buttons reflect the newly shown page.
		UpdateUi();
	}

    /// <summary>
    /// Called by the hosting window on close; it also clears the details page's tags from memory.
    /// </summary>
    public void UnsubscribeEvents()
    {
        // Unsubscribe page events
        SelectSourcePage.GoNextAction -= _goNextSelectPageHandler;
        SelectSourcePage.UpdateUiAction -= UpdateUi;
        InputSelectPage.UpdateUiAction -= UpdateUi;
        ResultsPage.UpdateUiAction -= UpdateUi;
        ResultsPage.GoNextAction -= _goNextResultsPageHandler;
        DetailsPage.CloseWindowAction -= _detailsPageCloseWindowHandler;
        DetailsPage.SetBusyAction -= _detailsPageSetBusyHandler;
        _vm.GoNextAction -= _goNextHandler;
        _vm.GoBackAction -= _goBackHandler;
        DetailsPage.EmbeddedTrackEditorUserControl.ClearTagsFromMemory();
    }
}
