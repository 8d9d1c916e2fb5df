using System;
using Helium.App.Features.ManageGenreStyles;
using Helium.App.Helpers;
using Helium.App.Helpers.View;
using Helium.App.Infrastructure.Commands;
using Helium.App.Models.Types;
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
        }

        /// <summary>Genres and styles of the library (toolbar Manage genres).</summary>
        public RelayCommand ManageGenresCommand { get; }

        /// <summary>Ends the program (toolbar Exit).</summary>
        public RelayCommand ExitCommand { get; }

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
