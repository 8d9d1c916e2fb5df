using System.Collections.Generic;
using System.IO;
using Telerik.Windows.Controls;

namespace Helium.App.Types;

/// <summary>
/// What the album and artist picture download rows share: the picture an item has now (ActivePictureFile), the
/// pictures found for it (Results, SelectedIndex the one chosen) and the state of its download.
/// </summary>
public abstract class PictureDownloadContainer : ViewModelBase
{
    private bool _isSelected;
    private PictureDownloadStates _downloadState;
    private List<string> _results = [];
    private int _selectedIndex;
    private string _activePictureFile;
    private bool _showMissingOriginal;

    public bool IsSelected
    {
        get => _isSelected;
        set { _isSelected = value; OnPropertyChanged(() => IsSelected); }
    }

    public PictureDownloadStates DownloadState
    {
        get => _downloadState;
        set { _downloadState = value; OnPropertyChanged(() => DownloadState); }
    }

    public List<string> Results
    {
        get => _results;
        set { _results = value; OnPropertyChanged(() => Results); }
    }

    public int SelectedIndex
    {
        get => _selectedIndex;
        set { _selectedIndex = value; OnPropertyChanged(() => SelectedIndex); }
    }

    public string ActivePictureFile
    {
        get => _activePictureFile;
        set { _activePictureFile = value; OnPropertyChanged(() => ActivePictureFile); }
    }

    public bool ShowMissingOriginal
    {
        get => _showMissingOriginal;
        set { _showMissingOriginal = value; OnPropertyChanged(() => ShowMissingOriginal); }
    }

    public bool IsChanged { get; set; }
    public bool IsDownloaded { get; set; }
    public bool HasResults { get; set; }
    public bool HasNoResults { get; set; }

    /// <summary>
    /// The state before any download: nothing found, nothing changed.
    /// </summary>
    public void InitialInit()
    {
        Results = [];
        SelectedIndex = 0;
        IsChanged = false;
        IsDownloaded = false;
        HasResults = false;
        HasNoResults = false;
        DownloadState = PictureDownloadStates.Pending;
    }

    /// <summary>
    /// A picture chosen by hand (file, folder scan, tag, drop, clipboard) becomes the item's picture when the changes
    /// are saved.
    /// </summary>
    public void AssignResult(string file)
    {
        Results = [];
        SelectedIndex = 0;
        HasResults = false;
        HasNoResults = false;
        IsDownloaded = false;
        ActivePictureFile = file;
        ShowMissingOriginal = !File.Exists(file);
        IsChanged = true;
    }
}
