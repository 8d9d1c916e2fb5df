using System.Collections.ObjectModel;
using BrateRix.Abstractions.Entities;
using Telerik.Windows.Controls;

namespace Helium.App.ViewModels;

/// <summary>
/// The lyrics download dialog: the artist and title searched for, the lyrics the plug-ins found
/// and the one chosen.
/// </summary>
public class DownloadLyricsVm : ViewModelBase
{
    private string _artist;
    private string _title;
    private bool _isDownloading;
    private PluginLyricsResult _selectedItem;

    public string Artist
    {
        get => _artist;
        set { _artist = value; OnPropertyChanged(() => Artist); }
    }

    public string Title
    {
        get => _title;
        set { _title = value; OnPropertyChanged(() => Title); }
    }

    public bool IsDownloading
    {
        get => _isDownloading;
        set { _isDownloading = value; OnPropertyChanged(() => IsDownloading); }
    }

    public ObservableCollection<PluginLyricsResult> Results { get; } = [];

    public PluginLyricsResult SelectedItem
    {
        get => _selectedItem;
        set { _selectedItem = value; OnPropertyChanged(() => SelectedItem); }
    }
}
