/*
 * A WPF view lists labels with a debounced text filter, a picture filter, an advanced filter
 * control, letter navigation and keyboard type-ahead search, and embeds a tracks page that shows
 * the tracks of the selected label. The constructor takes the shared view model from application
 * resources, wires the filter controls and three timers, and configures the embedded tracks page.
 * Page_Loaded either refreshes the data or only rebinds it, depending on the MarkViewLoaded flag,
 * then lays out the splitter rows and restores any saved quick filter. Selecting a label fetches
 * its tracks asynchronously and pushes them into the tracks page, and most file, album and command
 * queries forward to that page. Layout and filter settings are read from and written to
 * HeliumGlobal.Instance, which other views also use.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.Json;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Threading;
using Helium.Abstractions.Interfaces.Models;
using Helium.App.Helpers;
using Helium.App.Infrastructure.Bootstrapper;
using Helium.App.Infrastructure.Commands;
using Helium.App.Infrastructure.Events;
using Helium.App.Infrastructure.Interfaces;
using Helium.App.Models;
using Helium.App.Models.Helpers;
using Helium.App.Models.Types;
using Helium.App.ViewModels;
using Telerik.Windows.Controls;
using Telerik.Windows.Controls.Primitives;
using Helium.Models;


namespace Helium.App.UserControls.Views;

/// <summary>
/// Interaction logic for LabelPageUserControl.xaml
/// </summary>
public partial class LabelPageUserControl : HelpBaseUserControl,
    IRefresh,
    ISelectFile,
    IActiveVm,
    IStatusbar,
    IContentUnloader,
    IActiveView,
    IEventAwareControl
{
    /// <summary>
    /// Comes from application resources, so every instance reading that key shares it; the
    /// constructor tolerates a missing resource in two places, but most other members dereference
    /// it directly.
    /// </summary>
    private readonly LabelViewVm _vm;
    /// <summary>
    /// Debounces the filter text box: each change to a text of three or more characters restarts
    /// it, so the filter is applied 650 ms after typing pauses.
    /// </summary>
    private readonly DispatcherTimer _timer;
    /// <summary>
    /// Set by MarkViewLoaded and consumed by the next Page_Loaded: when true, that load only
    /// rebinds the existing Labels instead of refreshing them, and Page_Loaded then clears it.
    /// </summary>
    private bool _isLoaded;

    /// <summary>
    /// Shows the tracks of the selected label below the list; the constructor stops it from
    /// populating itself, so its items come from Lb_OnSelectionChanged.
    /// </summary>
    private readonly TracksPageUserControl _tracksPage = new("LabelsPage");
    /// <summary>
    /// Collects typed characters into KeyboardSearchExpr; when 650 ms pass without another letter,
    /// digit or space, OnKeyboardTimerOnTick runs the lookup.
    /// </summary>
    private readonly DispatcherTimer _keyboardTimer = new()
    {
        Interval = TimeSpan.FromMilliseconds(650)
    };

    /// <summary>
    /// Keeps IsNavigating true for at most one second after an arrow key; Lb_OnKeyUp ends it
    /// earlier when the arrow is released.
    /// </summary>
    private readonly DispatcherTimer _navigationTimer = new()
    {
        Interval = TimeSpan.FromMilliseconds(1000)
    };

    /// <summary>
    /// True while search characters are still arriving; LookupLabelByKeyboardSearch skips focusing,
    /// scrolling and track loading while it is set.
    /// </summary>
    private bool IsKeyboardSearch { get; set; }
    /// <summary>
    /// While true, further arrow presses do not refocus the selected item's container in
    /// Lb_PreviewKeyDown.
    /// </summary>
    private bool IsNavigating { get; set; }
    private string KeyboardSearchExpr { get; set; }
    public string SelectedFolder => string.Empty;

    public LabelPageUserControl()
    {
        InitializeComponent();

        // The "as" cast yields null if the resource is missing or has another type; BindInterfaces
        // and the ScrollToLetterAction subscription are skipped in that case.
        _vm = Application.Current.Resources["LabelViewVm"] as LabelViewVm;
        _vm?.BindInterfaces(this, this);
        // A picture filter change copies the chosen filter into the view model and reruns its
        // filtered refresh.
        PictureFilterUserControl.FilterChanged += ( async () =>
        {
            _vm.PictureFilter = PictureFilterUserControl.PictureFilter;
            await _vm.RefreshWithFilterAsync();        
        });

        if (_vm != null)
        {
            _vm.ScrollToLetterAction += PerformScrollToLetter;
        }

        _timer = new DispatcherTimer
        {
            Interval = TimeSpan.FromMilliseconds(650)
        };
        _timer.Tick += OnTimerTick;

        DataContext = _vm;

        FilterControl.HorisontalFilterView = HorisontalFilterView.Labels;
        // Applying an advanced filter saves the filter control's state to the labels filter file,
        // stores the filter string globally, and then refreshes and rebinds the list.
        FilterControl.ApplyFilterAction += ( async (string filter) =>
        {
            FilterControl.SaveFilter(TalrofenHelpers.LabelsFilterFile);
            HeliumGlobal.Instance.ActiveLabelFilter = filter;
            await RefreshWithFilterAsync();
        });

        // Resetting also saves the control's state and clears the global label filter, then clears
        // the text and picture filters through ResetFilterAsync.
        FilterControl.ResetFilterAction += ( async () =>
        {
            FilterControl.SaveFilter(TalrofenHelpers.LabelsFilterFile);
            HeliumGlobal.Instance.ActiveLabelFilter = string.Empty;
            await ResetFilterAsync();
        });

        FilterControl.LoadFilter(TalrofenHelpers.LabelsFilterFile);
        // The tracks page is configured before it is placed in the presenter, so it does not
        // switch views, shows no filter and does not load a default list.
        _tracksPage.NoViewChangeEvent = true;
        _tracksPage.HideFilter(true);
        _tracksPage.NoDefaultPopulate = true;
        LabelsHorTracklistContentPresenter.Content = _tracksPage;
        _vm?.UpdateAdvancedFilterState();
        _keyboardTimer.Tick += OnKeyboardTimerOnTick;

        // Ends the arrow-navigation state when no key release arrives within a second.
        _navigationTimer.Tick += ( (_, _) =>
        {
            _navigationTimer.Stop();
            IsNavigating = false;
        });
    }

    /// <summary>
    /// Acts as a one-shot button: it is unchecked at once so it can be used again, and then the
    /// insights view opens with a history entry.
    /// </summary>
    private void InsightsButton_OnChecked(object sender, RoutedEventArgs e)
    {
        InsightsButton.IsChecked = false;
        GeneralAppHelpers.GetMainWindow.ShowLabelInsightsView(addToHistory: true);
    }

    /// <summary>
    /// Stopping first makes the lookup run once per pause, and clearing IsKeyboardSearch lets the
    /// lookup focus, scroll and load tracks. Example: typing B then E within 650 ms gives "BE", and
    /// the first label starting with "BE" is selected; the expression is then emptied for the next
    /// search.
    /// </summary>
    private void OnKeyboardTimerOnTick(object o, EventArgs eventArgs)
    {
        _keyboardTimer.Stop();
        IsKeyboardSearch = false;
        LookupLabelByKeyboardSearch();
        KeyboardSearchExpr = string.Empty;
    }


    /// <summary>
    /// Used as the view model's ScrollToLetterAction; it matches the first label name that starts
    /// with the text, ignoring case under the invariant culture, and only scrolls without changing
    /// the selection; the scroll runs 400 ms later, and with no match nothing happens.
    /// </summary>
    private void PerformScrollToLetter(string s)
    {
        var item = _vm.Labels.FirstOrDefault(x => x.LabelName.StartsWith(s, StringComparison.InvariantCultureIgnoreCase));
        if (item != null)
        {
            ScrollToItemDeferred(item: item);
        }
    }

    /// <summary>
    /// All five handlers receive events only after this is called.
    /// </summary>
    public void SubscribeToEvents()
    {
        ServiceLocator.Instance.EventAggregator.Subscribe<AdvancedFilterToggledEvent>(OnAdvancedFilterToggled);
        ServiceLocator.Instance.EventAggregator.Subscribe<OptionsUpdatedEvent>(OnOptionsUpdated);
        ServiceLocator.Instance.EventAggregator.Subscribe<ColVolUpdatedEvent>(OnColVolUpdated);
        ServiceLocator.Instance.EventAggregator.Subscribe<LabelInsightsFilterEvent>(OnLabelInsightsFilterEvent);
        ServiceLocator.Instance.EventAggregator.Subscribe<CountryFilterEvent>(OnCountryFilter);
    }

    /// <summary>
    /// Uses a case-insensitive comparison under the current culture, unlike PerformScrollToLetter,
    /// which uses the invariant culture; returns null when no name matches.
    /// </summary>
    private HeliumLabel GetLabelByExpression(string expression)
    {
        return _vm.Labels.FirstOrDefault(x =>
            x.LabelName.StartsWith(expression, ignoreCase: true, culture: System.Globalization.CultureInfo.CurrentCulture));
    }

    /// <summary>
    /// IsScrollIntoViewEnabled is switched on only for this method and switched back off at its
    /// end, so the selection made here can scroll the list.
    /// </summary>
    private void LookupLabelByKeyboardSearch()
    {
        var lb = LabelsListBox;
        var label = GetLabelByExpression(KeyboardSearchExpr);
        lb.IsScrollIntoViewEnabled = true;

        if (label != null)
        {
            lb.SelectedItem = label;

            if (!IsKeyboardSearch)
            {
                // UpdateLayout generates item containers first, so ContainerFromItem can find the
                // newly selected label and give it focus.
                lb.UpdateLayout();
                var item = lb.ItemContainerGenerator.ContainerFromItem(label) as RadListBoxItem;
                item?.Focus();
                // Calls the selection handler directly, with null arguments it does not read, so
                // the tracks of the new selection load.
                Lb_OnSelectionChanged(null, null);
                lb.ScrollIntoView(item: label);
            }
        }
        else
        {
            if (!IsKeyboardSearch)
            {
                // With no match the selection stays as it was, and the track list is reloaded for
                // it.
                Lb_OnSelectionChanged(null, null);
            }
        }

        lb.IsScrollIntoViewEnabled = false;
        
    }

    public void RebindInterfaces()
    {
        _vm.BindInterfaces(this, this);
    }

    public void RebindHard()
    {
        _tracksPage.RebindHard();
    }

    /// <summary>
    /// The ItemsSource assignment goes through InvokeOnUiThread, so it runs on the UI thread
    /// whichever thread the continuation resumes on.
    /// </summary>
    public async Task Rebind()
    {
        await _vm.Refresh();
        GeneralAppHelpers.InvokeOnUiThread(() =>
        {
            LabelsListBox.ItemsSource = _vm.Labels;
        });
    }

    /// <summary>
    /// Tells the next Page_Loaded that the data is already current, so that load only rebinds.
    /// </summary>
    public void MarkViewLoaded()
    {
        _isLoaded = true;
    }

    /// <summary>
    /// Steps run in order: the tracks filter is adjusted, letter navigation visibility and the
    /// active view type are set, then the data is refreshed or rebound, the one-shot flag is
    /// cleared, the splitters are laid out, the quick filter is restored, and the list gets focus.
    /// </summary>
    private async void Page_Loaded(object sender, RoutedEventArgs e)     
    {
        await _tracksPage.AdjustFilterForTrackViewsAsync(true);
        LettersListbox.Visibility = HeliumGlobal.Instance.HideLettersNavigation ? Visibility.Collapsed : Visibility.Visible;
        GlobalViewStates.ActiveViewType = ViewTypes.Labels;
        // Added on each load and removed in LabelViewPage_OnUnloaded; the new delegate passed
        // there compares equal because it wraps the same method on the same instance, so handlers
        // do not pile up across reloads.
        LabelsListBox.AddHandler(Control.MouseDoubleClickEvent, new RoutedEventHandler(OnMouseDoubleClick));

        if (!_isLoaded)
        {
            await _vm.Refresh();
        }
        else
        {
            LabelsListBox.ItemsSource = _vm.Labels;
        }

        _isLoaded = false;

        SetSplitters();
        await RestoreQuickFilterAsync();
        LabelsListBox.Focus();
    }

    /// <summary>
    /// Stores the height only while the track list is shown; when it is hidden SetSplitters sets
    /// the row to 0, which would replace the saved height.
    /// </summary>
    public void SaveSplitterHeight()
    {
        if (HeliumGlobal.Instance.ShowTrackListInLabelsView)
        {
            HeliumGlobal.Instance.LabelViewSplitterHeight = RdTracklist.Height.Value;
        }
    }

    private void LabelViewPage_OnUnloaded(object sender, RoutedEventArgs e)
    {
        SaveSplitterHeight();
        LabelsListBox.RemoveHandler(Control.MouseDoubleClickEvent, new RoutedEventHandler(OnMouseDoubleClick));
    }

    /// <summary>
    /// Reassigns ItemsSource to whatever collection Labels holds after the refresh.
    /// </summary>
    private async Task RefreshWithFilterAsync()
    {
        await _vm.RefreshWithFilterAsync();
        LabelsListBox.ItemsSource = _vm.Labels;
    }

    /// <summary>
    /// Runs once per debounce and refreshes only when the text differs from the view model's
    /// filter, so retyping the same text before the tick causes no refresh.
    /// </summary>
    private async void OnTimerTick(object sender, EventArgs e)
    {
        _timer.Stop();

        if (FilterTextBox.Text != _vm.FilterString)
        {
            _vm.FilterString = FilterTextBox.Text;
            await RefreshWithFilterAsync();
        }
    }

    /// <summary>
    /// Refreshes the view model without touching ItemsSource; RefreshData does the rebinding.
    /// </summary>
    public async Task GlobalRefresh()
    {
        await _vm.Refresh();
    }

    public void RefreshData()
    {
        LabelsListBox.ItemsSource = _vm.Labels;
    }

    private void ShowSelectedLabel()
    {
        // The direct cast requires SelectedItem to be a HeliumLabel or null.
        var lbl = (HeliumLabel) LabelsListBox.SelectedItem;
        if (lbl != null)
        {
            GeneralAppHelpers.GetMainWindow?.ShowLabelDetails(lbl.LabelId, addToHistory: true);
        }
    }

    private void OnMouseDoubleClick(object sender, RoutedEventArgs e)
    {
        if (LabelsListBox.SelectedItem != null)
        {
            ShowSelectedLabel();
        }
    }

    /// <summary>
    /// Texts of three or more characters restart the 650 ms debounce. Shorter texts clear the view
    /// model filter at once if it is set: deleting from "abc" to "ab" drops the filter immediately,
    /// while typing "ab" from empty does nothing.
    /// </summary>
    private async void FilterTextBox_TextChanged(object sender, TextChangedEventArgs e)
    {
        if (FilterTextBox.Text.Length >= 3)
        {
            _timer.Stop();
            _timer.Start();
        }
        else
        {
            if (_vm.FilterString != string.Empty)
            {
                _vm.FilterString = string.Empty;
                await RefreshWithFilterAsync();
            }
        }
    }

    public string SelectFile(string defaultPath)
    {
        return SelectPictureFileHelper.SelectFile(defaultPath);
    }

    /// <summary>
    /// Clearing the text box raises FilterTextBox_TextChanged, which clears FilterString and
    /// refreshes if it was set; the first refresh and the picture control reset run with
    /// BlockRefresh set, and the final refresh runs after it is cleared.
    /// </summary>
    private async Task ResetFilterAsync()
    {
        _vm.BlockRefresh = true;
        FilterTextBox.Text = string.Empty;
        _vm.PictureFilter = PictureFilters.None;
        await _vm.RefreshWithFilterAsync();
        PictureFilterUserControl.SetFilterType(PictureFilters.None);
        _vm.BlockRefresh = false;
        await _vm.RefreshWithFilterAsync();
    }

    /// <summary>
    /// Handles only events aimed at the labels view and ignores a null name list. Every filter,
    /// including the global label and volume filters, is reset with BlockRefresh set, the list gets
    /// one full refresh, and it is then narrowed to the given names.
    /// </summary>
    private async void OnCountryFilter(CountryFilterEvent data)
    {
        if (data.TargetView != CountryFilterTargetView.Labels)
        {
            return;
        }

        var labelNames = data.LabelNames;
        if (labelNames == null)
        {
            return;
        }

        _vm.BlockRefresh = true;
        FilterTextBox.Text = string.Empty;
        _vm.FilterString = string.Empty;
        _vm.PictureFilter = PictureFilters.None;
        PictureFilterUserControl.SetFilterType(PictureFilters.None);
        FilterControl.ResetFilter();
        HeliumGlobal.Instance.ActiveLabelFilter = string.Empty;
        HeliumGlobal.Instance.LabelVolumeFilter = string.Empty;
        _vm.BlockRefresh = false;
        await _vm.RefreshWithFilterAsync();

        // Matching is ordinal and ignores case, so the names "Foo" and "foo" both match a label
        // named "FOO"; Labels is replaced by a new collection holding only the matches.
        var names = new HashSet<string>(labelNames, StringComparer.OrdinalIgnoreCase);
        _vm.Labels = new System.Collections.ObjectModel.ObservableCollection<HeliumLabel>(
            _vm.Labels.Where(l => names.Contains(l.LabelName)));

        GeneralAppHelpers.GetMainWindow.ShowLabelsViewNoRefresh();
        GeneralAppHelpers.GetMainWindow.UpdateStatusBar("");
    }

    /// <summary>
    /// Performs the same full reset and refresh as OnCountryFilter; only the NewLabels filter then
    /// narrows the list by id, and a null id list or any other filter value leaves the full list.
    /// </summary>
    private async void OnLabelInsightsFilterEvent(LabelInsightsFilterEvent data)
    {
        _vm.BlockRefresh = true;
        FilterTextBox.Text = string.Empty;
        _vm.FilterString = string.Empty;
        _vm.PictureFilter = PictureFilters.None;
        PictureFilterUserControl.SetFilterType(PictureFilters.None);
        FilterControl.ResetFilter();
        HeliumGlobal.Instance.ActiveLabelFilter = string.Empty;
        HeliumGlobal.Instance.LabelVolumeFilter = string.Empty;
        _vm.BlockRefresh = false;
        await _vm.RefreshWithFilterAsync();

        if (data.Filter == LabelInsightsFilter.NewLabels)
        {
            var ids = _vm.GetNewLabelIds();
            if (ids != null)
            {
                var idSet = new HashSet<int>(ids);
                _vm.Labels = new System.Collections.ObjectModel.ObservableCollection<HeliumLabel>(
                    _vm.Labels.Where(l => idSet.Contains(l.LabelId)));
            }
        }

        GeneralAppHelpers.GetMainWindow.ShowLabelsViewNoRefresh();
        GeneralAppHelpers.GetMainWindow.UpdateStatusBar("");
    }

    private void Lb_OnKeyDown(object sender, KeyEventArgs e)
    {
        // Any held Control, Alt, Shift or Windows key counts as a modifier.
        var hasMod = (Keyboard.Modifiers & ModifierKeys.Control) == ModifierKeys.Control ||
                     (Keyboard.Modifiers & ModifierKeys.Alt) == ModifierKeys.Alt ||
                     (Keyboard.Modifiers & ModifierKeys.Shift) == ModifierKeys.Shift ||
                     (Keyboard.Modifiers & ModifierKeys.Windows) == ModifierKeys.Windows;


        // Only a plain Enter is marked handled and opens the details; modified Enter passes
        // through.
        if (e.Key == Key.Enter && !hasMod)
        {
            e.Handled = true;
            ShowSelectedLabel();
        }
    }

    public ViewModelBase ViewModel { get; }

    public RelayCommand CommandByKey(string key)
    {
        // Builds a new map on each call; the key "Label_ViewOriginalCommand" maps to
        // ViewOriginalCommand, and an unknown key returns null.
        var dict = new Dictionary<string, RelayCommand>
        {
            ["EditLabelCommand"] = _vm.EditLabelCommand,
            ["ChangeLabelPictureCommand"] = _vm.ChangeLabelPictureCommand,
            ["DownloadLabelPictureCommand"] = _vm.DownloadLabelPictureCommand,
            ["ClearLabelPictureCommand"] = _vm.ClearLabelPictureCommand,
            ["Label_ViewOriginalCommand"] = _vm.ViewOriginalCommand,
        };

        if (!dict.TryGetValue(key, out var command))
            return null;

        return command;
    }

    public string StatusbarText
    {
        get
        {
            // With the track list hidden, 42 labels give the count 42 followed by the two
            // translated words; with it shown, the tracks page supplies the text.
            var sb = $"{_vm.Labels.Count} {TranslationHelper.GetString("LabelsLower")} {TranslationHelper.GetString("ShownLower")}";
            if (!HeliumGlobal.Instance.ShowTrackListInLabelsView)
            {
                return sb;
            }
            return _tracksPage.GenericStatusbarText;
        }
    }

    public void UnloadContent()
    {
        LabelsListBox.ItemsSource = null;
    }

    private async void Lb_OnSelectionChanged(object sender, SelectionChangedEventArgs e)
    {
        // Reads neither sender nor e, which is why LookupLabelByKeyboardSearch can call it with
        // nulls; no selection empties the tracks page.
        var label = (HeliumLabel)LabelsListBox.SelectedItem;
        if (label != null)
        {
            // Tracks load asynchronously; a result is shown only if its label is still selected.
            var tracksForLabel = await ServiceLocator.Instance.TrackViewBusiness.AllTracksForLabelAsync(labelId: label.LabelId);
            if (ReferenceEquals(LabelsListBox.SelectedItem, label))
            {
                _tracksPage.UpdateItemSource(tracksForLabel);
            }
        }
        else
        {
            _tracksPage.UpdateItemSource(null);
        }
    }

    /// <summary>
    /// Lays out three rows: thumbs, splitter and track list.
    /// </summary>
    private void SetSplitters()
    {
        var showTrackList = HeliumGlobal.Instance.ShowTrackListInLabelsView;

        var splitterHeight = RdHorSplitter.Height.Value;
        var trackListHeight = splitterHeight > 0;
        if (showTrackList)
        {
            // A zero-height splitter means the track list row is closed; it reopens with a 5-pixel
            // splitter and the saved height, where a saved value of 10 or less becomes 200 (8
            // gives 200, 300 stays 300). An open row instead has its current height saved.
            if (!trackListHeight)
            {
                var tlHeight = HeliumGlobal.Instance.LabelViewSplitterHeight;
                if (tlHeight <= 10)
                {
                    tlHeight = 200;
                }

                RdThumbs.Height = new GridLength(1, GridUnitType.Star);
                RdHorSplitter.Height = new GridLength(5);
                RdTracklist.Height = new GridLength(tlHeight);
            }
            else
            {
                HeliumGlobal.Instance.LabelViewSplitterHeight = RdTracklist.Height.Value;
            }
        }
        else
        {
            RdThumbs.Height = new GridLength(1, GridUnitType.Star);
            RdHorSplitter.Height = new GridLength(0);
            RdTracklist.Height = new GridLength(0);
        }

        LabelsHorTracklistContentPresenter.Visibility = HeliumGlobal.Instance.ShowTrackListInLabelsView ? Visibility.Visible : Visibility.Collapsed;
    }

    /// <summary>
    /// Saves the state only while a filter is active, as JSON holding the text and picture filter;
    /// otherwise it clears the setting so the next restore does nothing.
    /// </summary>
    public void SaveQuickFilter()
    {
        if (_vm.FilterActive)
        {
            var holder = new LabelQuickFilterHolder
            {
                Query = FilterTextBox.Text,
                PictureFilters = _vm.PictureFilter
            };

            var serialized = JsonSerializer.Serialize(holder);
            HeliumGlobal.Instance.LabelViewQuickFilter = serialized;
        }
        else
        {
            HeliumGlobal.Instance.LabelViewQuickFilter = string.Empty;
        }
    }

    /// <summary>
    /// Setting the text raises FilterTextBox_TextChanged, so a query of three or more characters
    /// reaches the view model only when the debounce timer fires; the setting is cleared
    /// afterwards, so a saved filter is restored once.
    /// </summary>
    private async Task RestoreQuickFilterAsync()
    {
        if (!string.IsNullOrEmpty(HeliumGlobal.Instance.LabelViewQuickFilter))
        {
            var qf = JsonSerializer.Deserialize<LabelQuickFilterHolder>(HeliumGlobal.Instance.LabelViewQuickFilter);
            _vm.PictureFilter = qf.PictureFilters;
            await _vm.RefreshWithFilterAsync();
            PictureFilterUserControl.SetFilterType(qf.PictureFilters);
            FilterTextBox.Text = qf.Query;
            await _vm.RefreshWithFilterAsync();
            HeliumGlobal.Instance.LabelViewQuickFilter = string.Empty;
        }
    }

    private void ApplyFilter_OnClick(object sender, RoutedEventArgs e)
    {
        FilterControl.ApplyFilter();
    }

    private void ResetFilter_OnClick(object sender, RoutedEventArgs e)
    {
        FilterControl.ResetFilter();
    }

    /// <summary>
    /// Column selection is offered only while the track list is shown.
    /// </summary>
    public static bool CanSelectColumns()
    {
        return HeliumGlobal.Instance.ShowTrackListInLabelsView;
    }

    /// <summary>
    /// These selection members and commands forward to the tracks page, so they reflect the track
    /// list rather than the label list.
    /// </summary>
    public string SelectedFile => _tracksPage.SelectedFile;
    public async Task<IMFileList> SelectedFilesAsync()
    {
        return await _tracksPage.SelectedFilesAsync();
    }

    public async Task<IEnumerable<HeliumAlbum>> SelectedAlbumsAsync()
    {
        return await _tracksPage.SelectedAlbumsAsync();
    }

    public async Task<IEnumerable<HeliumArtist>> SelectedArtistsAsync()
    {
        // Returns an empty list in every case.
        return await Task.FromResult(new List<HeliumArtist>());
    }

    public IEnumerable<INeonTrack> SelectedNeonTracks => _tracksPage.SelectedNeonTracks;

    public RelayCommand ActiveExecScriptCommand => _tracksPage.ActiveExecScriptCommand;

    public IEnumerable<INeonAlbum> SelectedNeonAlbums => _tracksPage.SelectedNeonAlbums;

    public IEnumerable<INeonArtist> SelectedNeonArtists => _tracksPage.SelectedNeonArtists;

    public INeonAlbum SelectedAlbum => _tracksPage.SelectedAlbum;

    public RelayCommand ActiveSetReleaseTypeCommand => _tracksPage.ActiveSetReleaseTypeCommand;

    /// <inheritdoc />
    public IMFileList AllFilesInView => _tracksPage.AllFilesInView;

    public void InvokeSelectColumns()
    {
        _tracksPage.InvokeSelectColumns();
    }

    public void ToggleQuickTagEditor(bool change = true)
    {
        _tracksPage.ToggleQuickTagEditor(change: change);
    }

    public void SetFocusToListView()
    {
        ServiceLocator.Instance.Log.Info("LabelPageUserControl: SetFocusToListView");
        _tracksPage.SetFocusToListView();
    }

    public async Task<int> SelectedFilesCountAsync()
    {
        return await _tracksPage.SelectedFilesCountAsync();
    }

    public void SyncSongPositionBar()
    {
    }

    /// <summary>
    /// Returns synchronously whether the tracks control has items.
    /// </summary>
    public async Task<bool> ViewHasFilesAsync()
    {
        await Task.CompletedTask;
        return _tracksPage.TracksControl.HasItems;
    }

    public async Task SelectAllFilesIfNoneSelectedAsync()
    {
        await _tracksPage.SelectAllFilesIfNoneSelectedAsync();
    }

    public void ToggleMultiselect()
    {
    }

    private void Lb_OnPreviewMouseWheel(object sender, MouseWheelEventArgs e)
    {
        e.Handled = true;
        var lb = LabelsListBox.ChildrenOfType<ScrollViewer>().First();
        // Moves by a fixed AlbumScrollStep per wheel event, whatever the size of Delta: an offset
        // of 100 with a step of 30 scrolled up (Delta above 0) becomes 70.
        var valueToScroll = e.Delta > 0 ? lb.VerticalOffset - HeliumGlobal.Instance.AlbumScrollStep : lb.VerticalOffset + HeliumGlobal.Instance.AlbumScrollStep;
        lb.ScrollToVerticalOffset(valueToScroll);
    }

    private void Lb_PreviewKeyDown(object sender, KeyEventArgs e)
    {
        // reset timer and keyboard search expression, when using arrow keys
        if (e.Key == Key.Up || e.Key == Key.Down || e.Key == Key.Left || e.Key == Key.Right)
        {
            // On the first arrow press of a navigation run, the selected item's container gets
            // focus so that arrows move from the selection.
            if (!IsNavigating)
            {
                if (LabelsListBox.SelectedItem != null)
                {
                    LabelsListBox.UpdateLayout();
                    var sel = LabelsListBox.ItemContainerGenerator.ContainerFromItem(LabelsListBox.SelectedItem) as RadListBoxItem;
                    sel?.Focus();
                }
            }

            // The event is not marked handled, so the list still moves the selection itself;
            // scrolling into view stays enabled until a keyboard lookup turns it off.
            LabelsListBox.IsScrollIntoViewEnabled = true;
            _keyboardTimer.Stop();
            IsKeyboardSearch = false;
            KeyboardSearchExpr = string.Empty;
            IsNavigating = true;
            _navigationTimer.Stop();
            _navigationTimer.Start();
            return;
        }

        // Only letters, digits and space are typed into the search; Key.System (Alt combinations)
        // and Enter are not, and Enter opens details in Lb_OnKeyDown.
        if (e.Key is >= Key.A and <= Key.Z or >= Key.D0 and <= Key.D9 or Key.Space)
        {
            // keyboard search, assemble expression
            IsKeyboardSearch = true;
            // Stopping here and starting after the append restarts the 650 ms window for each
            // character.
            _keyboardTimer.Stop();

            string stringValue;
            // Digits are mapped by hand because the Key name of a digit carries a "D" prefix;
            // letters use their uppercase Key name, which still matches because the lookup ignores
            // case.
            stringValue = e.Key switch
            {
                Key.D0 => "0",
                Key.D1 => "1",
                Key.D2 => "2",
                Key.D3 => "3",
                Key.D4 => "4",
                Key.D5 => "5",
                Key.D6 => "6",
                Key.D7 => "7",
                Key.D8 => "8",
                Key.D9 => "9",
                _ => e.Key == Key.Space ? " " : e.Key.ToString()
            };

            KeyboardSearchExpr += stringValue;
            _keyboardTimer.Start();
        }
    }

    /// <summary>
    /// Releasing an arrow ends navigation at once instead of waiting for the timer.
    /// </summary>
    private void Lb_OnKeyUp(object sender, KeyEventArgs e)
    {
        if (e.Key != Key.Up && e.Key != Key.Down && e.Key != Key.Left && e.Key != Key.Right)
        {
            return;
        }

        _navigationTimer.Stop();
        IsNavigating = false;
    }

    public void UndoChanges()
    {

    }

    /// <summary>
    /// Each call creates its own one-shot timer; the tick enables scrolling only for its
    /// ScrollIntoView call and then restores the previous setting.
    /// </summary>
    private void ScrollToItemDeferred(object item)
    {
        var scrollTimer = new DispatcherTimer
        {
            Interval = TimeSpan.FromMilliseconds(400)
        };

        scrollTimer.Tick += (_, _) =>
        {
            scrollTimer.Stop();
            var origValue = LabelsListBox.IsScrollIntoViewEnabled;
            LabelsListBox.IsScrollIntoViewEnabled = true;
            LabelsListBox.ScrollIntoView(item);
            LabelsListBox.IsScrollIntoViewEnabled = origValue;
        };

        scrollTimer.Start();
    }

    private void OnAdvancedFilterToggled(AdvancedFilterToggledEvent data)
    {
        // Takes the value from the global setting and ignores the event data.
        _vm.ShowAdvancedFilter = HeliumGlobal.Instance.ShowAdvancedFilters;
    }

    /// <summary>
    /// Reapplies every option-dependent part of the layout: tracks page options, letter navigation
    /// visibility, splitter rows and advanced filter state.
    /// </summary>
    private void OnOptionsUpdated(OptionsUpdatedEvent data)
    {
        _tracksPage.UpdateOptions();
        LettersListbox.Visibility = HeliumGlobal.Instance.HideLettersNavigation ? Visibility.Collapsed : Visibility.Visible;

        SetSplitters();
        _vm.UpdateAdvancedFilterState();
    }

    private void OnColVolUpdated(ColVolUpdatedEvent data)
    {
        FilterControl.RefreshCollections();
    }

    /// <summary>
    /// JsonSerializer sets the init-only properties when it deserializes this shape from
    /// LabelViewQuickFilter.
    /// </summary>
    private class LabelQuickFilterHolder
    {
        public string Query { get; init; }
        public PictureFilters PictureFilters { get; init; }
    }
}
