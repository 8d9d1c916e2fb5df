using System;
using System.Linq;
using System.Threading.Tasks;
using Helium.App.Dialogs;
using Helium.App.Features.Convert;
using Helium.App.Features.DatabaseManagement;
using Helium.App.Features.DeviceSync;
using Helium.App.Features.DownloadAlbumPictures;
using Helium.App.Features.DownloadArtistPictures;
using Helium.App.Features.ManageGenreStyles;
using Helium.App.Features.NewUpdateLibrary;
using Helium.App.Helpers;
using Helium.App.Infrastructure.Bootstrapper;
using Helium.App.Infrastructure.Interfaces;
using Helium.App.Models.Helpers;
using Helium.App.Helpers.View;
using Helium.App.Infrastructure.Commands;
using Helium.App.Models.Types;
using Helium.Models;
using Telerik.Windows.Controls;

namespace Helium.App.ViewModels
{
    /// <summary>
    /// The main window's view model: the window's state (toolbar, panes, web server, player) and the actions the
    /// window hands it, so that other parts can ask the window to act.
    /// </summary>
    public class MainVm : ViewModelBase, IViewModel
    {
        private bool _isBusy;
        private bool _isPremium;
        private bool _isPlaying;
        private bool _rsbVisible;
        private bool _nowPlayingVisible;
        private bool _hideNavigationMenu;
        private bool _showWaveFormMenuItem;
        private bool _showContentFilter;
        private bool _showAdvancedFilters;
        private bool _isVisPluginActive;
        private bool _webServerStarted;
        private bool _appLoaded;
        private string _webServerStartedString;
        private string _startWebServiceString;
        private string _openPortString;
        private string _activeUserVisualName;
        private ToolbarDock _toolbarDock;

        /// <summary>
        /// The toolbar's and the keys' commands (those whose windows are built; the others wait with their windows).
        /// </summary>
        public MainVm()
        {
            ManageGenresCommand = new RelayCommand(_ => ManageGenresWindow.ManageGenres());
            ExitCommand = new RelayCommand(_ => GeneralAppHelpers.Shutdown());
            AddToDatabaseCommand = new RelayCommand(_ => new AddToDbWindow().ShowDialog());
            UpdateLibraryCommand = new RelayCommand(_ => new NewUpdateLibraryWindow().ShowDialog());
            LibraryManagementCommand = new RelayCommand(_ => ServiceLocator.Instance.ViewFactory.ShowDialogFor<LibraryManagementVm>());
            ConvertCommand = new RelayCommand(async _ =>
            {
                var dlg = new ConvertToDialog { FileList = await SelectedFilesAsync() };
                // The dialog converts on OK; the new files go to the library when the user asked for it.
                if (dlg.ShowDialog() == true && dlg.AddToLibrary && dlg.NewFiles.Count > 0)
                    GeneralAppHelpers.GeneralAddToDbDirect(dlg.NewFiles);
            });
            NormalizeCommand = new RelayCommand(async _ => new NormalizationDialog { FileList = await SelectedFilesAsync() }.ShowDialog());
            FileSyncCommand = new RelayCommand(async _ => DeviceSyncWindow.ShowFileSync(await SelectedFilesAsync()));
            DownloadAlbumPicturesCommand = new RelayCommand(async _ =>
            {
                var dlg = new DownloadMultiplePicsWindow();
                dlg.SetData(await (ActiveView?.SelectedAlbumsAsync() ?? Task.FromResult(Enumerable.Empty<HeliumAlbum>())));
                dlg.ShowDialog();
            });
            DownloadArtistPicturesCommand = new RelayCommand(async _ =>
            {
                var dlg = new DownloadArtistPicturesWindow();
                dlg.SetData(await (ActiveView?.SelectedArtistsAsync() ?? Task.FromResult(Enumerable.Empty<HeliumArtist>())));
                dlg.ShowDialog();
            });
            ClearPlayQueueCommand = new RelayCommand(_ => ClearPlayQueueAction?.Invoke());
            SelectColumnsCommand = new RelayCommand(_ => ActiveView?.InvokeSelectColumns());
            ToggleMultiSelectCommand = new RelayCommand(_ => ActiveView?.ToggleMultiselect());
            BrowseInWindowsExplorerCommand = new RelayCommand(_ => GeneralAppHelpers.OpenWindowsExplorer(ActiveView?.SelectedFolder, true));
        }

        /// <summary>The view the main window shows (handed in through GetActiveViewFunc); its selection is what the commands act on.</summary>
        private IActiveView ActiveView => GetActiveViewFunc?.Invoke() as IActiveView;

        private CastToViewModel _castTo;

        /// <summary>Cast to (UPnP devices): the window's Cast to menu lists its devices; the options' Cast to page starts and stops its discovery.</summary>
        public CastToViewModel CastTo => _castTo ??= ServiceLocator.Instance.Resolve<CastToViewModel>();

        private Task<IMFileList> SelectedFilesAsync() => ActiveView?.SelectedFilesAsync() ?? Task.FromResult(new IMFileList());

        /// <summary>Genres and styles of the library (toolbar Manage genres).</summary>
        public RelayCommand ManageGenresCommand { get; }

        /// <summary>Ends the program (toolbar Exit).</summary>
        public RelayCommand ExitCommand { get; }

        /// <summary>Adds folders to the library (toolbar, keys, album menu Add to library).</summary>
        public RelayCommand AddToDatabaseCommand { get; }

        /// <summary>Looks for new and changed files in the library's folders (toolbar, keys, album menu).</summary>
        public RelayCommand UpdateLibraryCommand { get; }

        /// <summary>Opens, creates and removes libraries (toolbar, keys, album menu).</summary>
        public RelayCommand LibraryManagementCommand { get; }

        /// <summary>Converts the selected files (toolbar, keys, album menu).</summary>
        public RelayCommand ConvertCommand { get; }

        /// <summary>Normalizes the selected files (keys).</summary>
        public RelayCommand NormalizeCommand { get; }

        /// <summary>Copies the selected files to a device or folder (toolbar).</summary>
        public RelayCommand FileSyncCommand { get; }

        /// <summary>Downloads pictures for the selected albums (toolbar, keys).</summary>
        public RelayCommand DownloadAlbumPicturesCommand { get; }

        /// <summary>Downloads pictures for the selected artists (toolbar, keys).</summary>
        public RelayCommand DownloadArtistPicturesCommand { get; }

        /// <summary>Empties the play queue (toolbar); the main window hands in the action.</summary>
        public RelayCommand ClearPlayQueueCommand { get; }

        /// <summary>Chooses the columns of the shown view (toolbar).</summary>
        public RelayCommand SelectColumnsCommand { get; }

        /// <summary>Turns multi-select of the shown view on or off (toolbar).</summary>
        public RelayCommand ToggleMultiSelectCommand { get; }

        /// <summary>Opens the shown view's selected folder in Windows Explorer (toolbar).</summary>
        public RelayCommand BrowseInWindowsExplorerCommand { get; }

        /// <summary>
        /// Plain flag with no change notification, so bindings will not see updates to this flag.
        /// </summary>
        public bool ChangingTrack { get; set; }

        public bool IsBusy { get => _isBusy; set { _isBusy = value; OnPropertyChanged(() => IsBusy); } }

        public bool IsPremium { get => _isPremium; set { _isPremium = value; OnPropertyChanged(() => IsPremium); } }

        public bool IsPlaying { get => _isPlaying; set { _isPlaying = value; OnPropertyChanged(() => IsPlaying); } }

        public bool RsbVisible { get => _rsbVisible; set { _rsbVisible = value; OnPropertyChanged(() => RsbVisible); } }

        public bool NowPlayingVisible { get => _nowPlayingVisible; set { _nowPlayingVisible = value; OnPropertyChanged(() => NowPlayingVisible); } }

        public bool HideNavigationMenu { get => _hideNavigationMenu; set { _hideNavigationMenu = value; OnPropertyChanged(() => HideNavigationMenu); } }

        public bool ShowWaveFormMenuItem { get => _showWaveFormMenuItem; set { _showWaveFormMenuItem = value; OnPropertyChanged(() => ShowWaveFormMenuItem); } }

        public bool ShowContentFilter { get => _showContentFilter; set { _showContentFilter = value; OnPropertyChanged(() => ShowContentFilter); } }

        public bool ShowAdvancedFilters { get => _showAdvancedFilters; set { _showAdvancedFilters = value; OnPropertyChanged(() => ShowAdvancedFilters); } }

        public bool IsVisPluginActive { get => _isVisPluginActive; set { _isVisPluginActive = value; OnPropertyChanged(() => IsVisPluginActive); } }

        public bool WebServerStarted { get => _webServerStarted; set { _webServerStarted = value; OnPropertyChanged(() => WebServerStarted); } }

        /// <summary>
        /// Set by the main window when its start-up has run to the end.
        /// </summary>
        public bool AppLoaded { get => _appLoaded; set { _appLoaded = value; OnPropertyChanged(() => AppLoaded); } }

        public string WebServerStartedString { get => _webServerStartedString; set { _webServerStartedString = value; OnPropertyChanged(() => WebServerStartedString); } }

        public string StartWebServiceString { get => _startWebServiceString; set { _startWebServiceString = value; OnPropertyChanged(() => StartWebServiceString); } }

        public string OpenPortString { get => _openPortString; set { _openPortString = value; OnPropertyChanged(() => OpenPortString); } }

        public string ActiveUserVisualName { get => _activeUserVisualName; set { _activeUserVisualName = value; OnPropertyChanged(() => ActiveUserVisualName); } }

        public ToolbarDock ToolbarDock { get => _toolbarDock; set { _toolbarDock = value; OnPropertyChanged(() => ToolbarDock); } }

        // Actions the main window hands in (it owns the controls they act on).
        public Action SyncButtonsAction { get; set; }
        public Action StartMiniPlayerAction { get; set; }
        public Action SetNavbarWidthAction { get; set; }
        public Action ToggleViewsPaneAction { get; set; }
        public Action ShowMainMenuAction { get; set; }
        public Action ClearPlayQueueAction { get; set; }
        public Action ForceUpdatePlayerImageAction { get; set; }
        public Func<object> GetActiveViewFunc { get; set; }

        public void SetState<T>(Action<T> action) where T : class, IViewModel
        {
            action(this as T);
        }
    }
}
