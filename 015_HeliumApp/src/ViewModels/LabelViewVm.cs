using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using Helium.App.Dialogs;
using Helium.App.Features.Editing;
using Helium.App.Infrastructure.Bootstrapper;
using Helium.App.Models;
using Helium.App.Infrastructure.Commands;
using Helium.App.Infrastructure.Interfaces;
using Helium.App.Models.Types;
using Helium.App.Types;
using Helium.Business.Interfaces;
using Helium.Models;

namespace Helium.App.ViewModels;

/// <summary>
/// The labels of the library as the label page and the label details page (its sub-labels) list them: read from
/// the label cache, filtered by text and picture.
/// </summary>
public class LabelViewVm : Telerik.Windows.Controls.ViewModelBase
{
    private List<HeliumLabel> _allLabels = new List<HeliumLabel>();
    private ObservableCollection<HeliumLabel> _labels = new ObservableCollection<HeliumLabel>();
    private string _filterString = string.Empty;
    private PictureFilters _pictureFilter;
    private bool _isCardView;
    private IRefresh _refresh;
    private ISelectFile _selectFile;
    private HashSet<string> _advancedFilterLabels;

    public LabelViewVm()
    {
        ChangeLabelPictureCommand = new RelayCommand(ExecuteChangeLabelPicture);
        ClearLabelPictureCommand = new RelayCommand(ExecuteClearLabelPicture);
        ViewOriginalCommand = new RelayCommand(ExecuteViewOriginal);
        EditLabelCommand = new RelayCommand(ExecuteEditLabel);
        DownloadLabelPictureCommand = new RelayCommand(ExecuteDownloadLabelPicture);
    }

    /// <summary>
    /// Raised with true while the labels load and with false when they are shown.
    /// </summary>
    public event Action<bool> SetAnimationState;

    /// <summary>
    /// Raised with a letter; the page scrolls to the first label starting with it.
    /// </summary>
    public event Action<string> ScrollToLetterAction;

    /// <summary>
    /// While true, changing a filter does not filter the list again.
    /// </summary>
    public bool BlockRefresh { get; set; }

    public ObservableCollection<HeliumLabel> Labels
    {
        get => _labels;
        set
        {
            _labels = value;
            OnPropertyChanged(nameof(Labels));
        }
    }

    public HeliumLabel SelectedLabel { get; set; }

    public string FilterString
    {
        get => _filterString;
        set
        {
            _filterString = value ?? string.Empty;
            OnPropertyChanged(nameof(FilterString));
            if (!BlockRefresh) RefreshWithFilter();
        }
    }

    public PictureFilters PictureFilter
    {
        get => _pictureFilter;
        set
        {
            _pictureFilter = value;
            OnPropertyChanged(nameof(PictureFilter));
            if (!BlockRefresh) RefreshWithFilter();
        }
    }

    public bool IsCardView
    {
        get => _isCardView;
        set
        {
            _isCardView = value;
            OnPropertyChanged(nameof(IsCardView));
            OnPropertyChanged(nameof(IsThumbnailView));
        }
    }

    public bool IsThumbnailView => !_isCardView;

    private bool _isWideLayout;

    /// <summary>
    /// Set by the label insights view from its width (above 1240 is wide).
    /// </summary>
    public bool IsWideLayout
    {
        get => _isWideLayout;
        set
        {
            _isWideLayout = value;
            OnPropertyChanged(nameof(IsWideLayout));
        }
    }

    public RelayCommand ChangeLabelPictureCommand { get; }
    public RelayCommand ClearLabelPictureCommand { get; }
    public RelayCommand ViewOriginalCommand { get; }
    public RelayCommand EditLabelCommand { get; }
    public RelayCommand DownloadLabelPictureCommand { get; }

    private bool _showAdvancedFilter = HeliumGlobal.Instance.ShowAdvancedFilters;

    /// <summary>
    /// Whether the page shows its advanced (saved) filter bar; follows the global option.
    /// </summary>
    public bool ShowAdvancedFilter
    {
        get => _showAdvancedFilter;
        set
        {
            _showAdvancedFilter = value;
            OnPropertyChanged(nameof(ShowAdvancedFilter));
        }
    }

    public void UpdateAdvancedFilterState()
    {
        ShowAdvancedFilter = HeliumGlobal.Instance.ShowAdvancedFilters;
    }

    /// <summary>
    /// True while the text, picture or saved label filter narrows the list.
    /// </summary>
    public bool FilterActive =>
        !string.IsNullOrEmpty(FilterString) || PictureFilter != PictureFilters.None || _advancedFilterLabels != null;

    /// <summary>
    /// The page that refreshes after an edit and the one that asks for a picture file.
    /// </summary>
    public void BindInterfaces(IRefresh refresh, ISelectFile selectFile)
    {
        _refresh = refresh;
        _selectFile = selectFile;
    }

    /// <summary>
    /// Reads the labels the label-view business cached at start and shows those that pass the filters.
    /// </summary>
    public async Task Refresh()
    {
        SetAnimationState?.Invoke(true);
        var cache = ServiceLocator.Instance.LabelCache;
        if (cache.Data.IsEmpty)
            await ServiceLocator.Instance.Resolve<ILabelViewBusiness>().GetAllLabelsStartupAsync();
        _allLabels = cache.Data.Values.OrderBy(x => x.LabelName).ToList();
        _advancedFilterLabels = await Task.Run(AdvancedFilterLabels);
        RefreshWithFilter();
        SetAnimationState?.Invoke(false);
    }

    /// <summary>
    /// The label insights page: the key figures read the labels, loaded here when the page is shown
    /// before the labels page loaded them.
    /// </summary>
    public async Task LoadLabelInsightsAsync()
    {
        if (_allLabels.Count == 0)
            await Refresh();
    }

    /// <summary>
    /// Shows the loaded labels that pass the text and picture filters.
    /// </summary>
    public void RefreshWithFilter()
    {
        IEnumerable<HeliumLabel> query = _allLabels;
        if (_advancedFilterLabels != null)
            query = query.Where(x => x.LabelName != null && _advancedFilterLabels.Contains(x.LabelName));
        if (!string.IsNullOrEmpty(FilterString))
            query = query.Where(x => x.LabelName != null && x.LabelName.IndexOf(FilterString, StringComparison.InvariantCultureIgnoreCase) >= 0);
        if (PictureFilter == PictureFilters.Pictures)
            query = query.Where(x => !string.IsNullOrEmpty(x.LabelPicturePath));
        else if (PictureFilter == PictureFilters.NoPictures)
            query = query.Where(x => string.IsNullOrEmpty(x.LabelPicturePath));
        Labels = new ObservableCollection<HeliumLabel>(query);
    }

    /// <summary>
    /// Filters again, the saved (advanced) label filter and volume filter included.
    /// </summary>
    public async Task RefreshWithFilterAsync()
    {
        _advancedFilterLabels = await Task.Run(AdvancedFilterLabels);
        RefreshWithFilter();
    }

    /// <summary>
    /// The labels of the albums the saved label filter and volume filter let through; null while neither is set.
    /// </summary>
    private static HashSet<string> AdvancedFilterLabels()
    {
        var filter = HeliumGlobal.Instance.ActiveLabelFilter;
        var volumeFilter = HeliumGlobal.Instance.LabelVolumeFilter;
        if (string.IsNullOrEmpty(filter) && string.IsNullOrEmpty(volumeFilter))
            return null;
        var albumIds = NodeFilter.FilteredAlbumIds(filter, volumeFilter).ToHashSet();
        return ServiceLocator.Instance.AlbumViewBusiness.GetAlbumsFromCacheWithExclusion()
            .Where(a => albumIds.Contains(a.AlbumId) && !string.IsNullOrEmpty(a.AlbumLabel))
            .Select(a => a.AlbumLabel)
            .ToHashSet(StringComparer.OrdinalIgnoreCase);
    }

    /// <summary>
    /// The labels new to the library: their first album was added within the last 90 days.
    /// </summary>
    public IEnumerable<int> GetNewLabelIds()
    {
        var cutoff = DateTime.Now.AddDays(-90);
        var newNames = ServiceLocator.Instance.AlbumViewBusiness.GetAlbumsFromCacheWithExclusion()
            .Where(a => !string.IsNullOrEmpty(a.AlbumLabel))
            .GroupBy(a => a.AlbumLabel, StringComparer.OrdinalIgnoreCase)
            .Where(g => g.Min(a => a.AddedDate) > cutoff)
            .Select(g => g.Key)
            .ToHashSet(StringComparer.OrdinalIgnoreCase);
        return _allLabels.Where(l => l.LabelName != null && newNames.Contains(l.LabelName)).Select(l => l.LabelId).ToList();
    }

    private async void ExecuteEditLabel(object parameter)
    {
        var label = LabelFromParameter(parameter);
        if (label == null) return;
        var window = new NewEditLabelWindow();
        await window.Populate(label.LabelId);
        window.ShowDialog();
        _refresh?.RefreshData();
    }

    /// <summary>
    /// The picture picked in the download window (a file the plugin stored) becomes the label's picture.
    /// </summary>
    private async void ExecuteDownloadLabelPicture(object parameter)
    {
        var label = LabelFromParameter(parameter);
        if (label == null) return;
        var window = new PictureDownloadWindow();
        window.SetParameters(label);
        if (window.ShowDialog() != true) return;
        var file = window.ResultingImage?.Filename;
        if (string.IsNullOrEmpty(file) || !File.Exists(file)) return;
        await SavePicture(label, file);
    }

    private HeliumLabel LabelFromParameter(object parameter)
    {
        if (parameter is HeliumLabel label) return label;
        return parameter is int labelId ? ServiceLocator.Instance.LabelCache.GetById(labelId) : SelectedLabel;
    }

    private async void ExecuteChangeLabelPicture(object parameter)
    {
        var label = LabelFromParameter(parameter);
        if (label == null || _selectFile == null) return;
        var file = _selectFile.SelectFile(string.IsNullOrEmpty(label.LabelPicturePath) ? string.Empty : Path.GetDirectoryName(label.LabelPicturePath));
        if (string.IsNullOrEmpty(file)) return;
        await SavePicture(label, file);
    }

    private async void ExecuteClearLabelPicture(object parameter)
    {
        var label = LabelFromParameter(parameter);
        if (label == null) return;
        await SavePicture(label, string.Empty);
    }

    private async Task SavePicture(HeliumLabel label, string path)
    {
        label.LabelPicturePath = path;
        await ServiceLocator.Instance.Resolve<ILabelViewBusiness>().UpdateLabelInformation(label);
        _refresh?.RefreshData();
    }

    private void ExecuteViewOriginal(object parameter)
    {
        var label = LabelFromParameter(parameter);
        if (label == null || string.IsNullOrEmpty(label.LabelPicturePath) || !File.Exists(label.LabelPicturePath)) return;
        Process.Start(new ProcessStartInfo(label.LabelPicturePath) { UseShellExecute = true });
    }
}
