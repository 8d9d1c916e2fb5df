using System;
using System.ComponentModel;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Shapes;
using System.Windows.Threading;
using Helium.Abstractions.Interfaces;
using Helium.App.Helpers;
using Helium.App.Helpers.View;
using Helium.App.Infrastructure.Bootstrapper;
using Helium.App.ViewModels;
using Helium.App.Infrastructure.Events;
using Helium.App.Models;
using Helium.App.Models.Types;
using Helium.App.UserControls;
using Helium.Abstractions.Types;
using Helium.Business;
using Helium.Business.Interfaces;
using BrateRix.Abstractions.Entities;
using PlayQueueUserControl = Helium.App.UserControls.Views.PlayQueueUserControl;
using Helium.Core.Utils;
using Telerik.Windows;
using Telerik.Windows.Controls;

namespace Helium.App
{
	/// <summary>
	/// The main window: the part its other files share (construction, log, view model, the state they keep). The
	/// ViewFactory creates it for <see cref="MainVm"/> and hands the view model in.
	/// </summary>
	public partial class MainWindow : RadWindow, IViewModelAware<MainVm>
	{
		private readonly IImLog _log;

		// Parts of the window's template, looked up in OnApplyTemplate.
		private ToggleButton _lsbPaneButton;
		private ToggleButton _rsbPaneButton;
		private RadDropDownButton _mainMenuDropDown;
		private Ellipse _mainMenuHintBadge;
		private RadMenuItem _remoteMenuItem;
		private RadMenuSeparatorItem _remoteSeparator;
		private RadMenuSeparatorItem _backupSeparator;

		// Timers: pending tag jobs, the end of a resize, a stop deferred after the last track.
		private DispatcherTimer _pendingJobTimer;
		private DispatcherTimer _resizeTimer;
		private System.Timers.Timer _deferedStopTimer;

		private Window _window;
		private IntPtr _windowHandle;
		private bool _isActive;
		private bool _dragStarted;

		public MainWindow(IImLog log)
		{
			_log = log;
			InitializeComponent();
			Activated += (_, _) => _isActive = true;
			Deactivated += (_, _) => _isActive = false;
			// The pages created during the session keep their sizes, quick filters and explorer state for the next start.
			Closed += (_, _) => ServiceLocator.Instance.NavigationService.OnAppClosing();
		}

		public MainVm ViewModel { get; set; }

		/// <summary>
		/// Shows a status text (e.g. while pending tag jobs are written); callable from any thread.
		/// </summary>
		public void UpdateStatusbarStatus(string data)
		{
			GeneralAppHelpers.InvokeOnUiThread(() => StatusText.Text = data);
		}

		private static IConnectionProps ConnectionProps => ServiceLocator.Instance.Resolve<IConnectionProps>();

		private static IFromGenerator FromGenerator => ServiceLocator.Instance.Resolve<IFromGenerator>();

		private static IRemoteApi RemoteApi => ServiceLocator.Instance.Resolve<IRemoteApi>();

		private static IMcpServerHost McpServerHost => ServiceLocator.Instance.Resolve<IMcpServerHost>();

		/// <summary>
		/// The main menu's web service item (shown to Premium users only; a free version gets the upgrade window): the remote API's configuration is written from
		/// the open library and the port in Options, a running API is stopped, and the API host and its hub connection start
		/// on this machine's port.
		/// </summary>
		private async Task RestartRemoteApiAsync()
		{
			if (!GeneralAppHelpers.ShowUpgradeVersionDialog)
				return;
			if (RemoteApi.IsConnected)
				await RemoteApi.Stop();
			Helium.App.Classes.WSConfig.WsConfig.CreateConfig();
			await RemoteApi.Start(Helium.App.Classes.WSConfig.WsConfig.ConfigFilename,
				new Uri($"http://localhost:{HeliumGlobal.Instance.WebservicePort}/"));
			UpdateWebServerStrings();
		}

		private static ICurrentLyricsViewModel CurrentLyricsViewModel => ServiceLocator.Instance.Resolve<ICurrentLyricsViewModel>();

		// Parts of the window's template (the header), looked up in OnApplyTemplate.
		private NewMainSearchUserControl _searchControl;
		private RadMenuItem _tagDownloaderMenuItem;
		private RadMenuItem _generalPluginsMenuItem;
		private AvatarUserControl _avatarUserControl;

		// The shader page and the play queue page are hosted either in the right sidebar or as the main view, so they
		// are made in code, once, and handed to both.
		private ShaderUserControl _shaderPage;

		private ShaderUserControl ShaderPage => _shaderPage ??= new ShaderUserControl();

		private PlayQueueUserControl _playQueue => NavigationService.PlayQueuePage;

		/// <summary>The plain toolbar buttons' style (the window's resources).</summary>
		private Style ButtonStyle => (Style)FindResource("MainToolbarButtonStyle");

		private int _titleScrollOffset;

		/// <summary>
		/// An album was selected in an album list: its cover's thumbnail is made in the picture cache at once (when it is
		/// not there yet), so the album's details and the player show it without waiting for the list to finish.
		/// </summary>
		public Task UpdateCoverSelectLightEarly(int albumId)
		{
			var album = AlbumViewBusiness.AlbumFromCache(albumId);
			if (album == null || string.IsNullOrEmpty(album.AlbumPicturePath) || System.IO.File.Exists(PictureCache.GetAlbumPictureCacheFilename(albumId)))
				return Task.CompletedTask;

			return Task.Run(() => PictureCache.CreateImageCache(album.AlbumPicturePath, albumId, Helium.Abstractions.Interfaces.Helpers.ImageCacheType.Album));
		}

		/// <summary>The albums selected in the shown view (an album tile's menu acts on all of them in multi-select).</summary>
		public System.Collections.Generic.IEnumerable<Helium.Models.HeliumAlbum> SelectedAlbums =>
			ActiveView?.SelectedNeonAlbums?.OfType<Helium.Models.HeliumAlbum>() ?? Enumerable.Empty<Helium.Models.HeliumAlbum>();

		/// <summary>
		/// The main window is the application's main window: GeneralAppHelpers.GetMainWindow and the dialogs' owner
		/// find it there.
		/// </summary>
		private void RegisterWindow(Window window)
		{
			_window = window;
			Application.Current.MainWindow = window;
		}

		/// <summary>The player bar under the content (the navigation bar's player picture shows and hides it).</summary>
		private void TogglePlayerVisibility()
		{
			HeliumGlobal.Instance.HidePlayerBar = !HeliumGlobal.Instance.HidePlayerBar;
			MainPlayer.Visibility = HeliumGlobal.Instance.HidePlayerBar ? Visibility.Collapsed : Visibility.Visible;
		}

		/// <summary>The left pane of views (the navigation bar) follows the header's pane button.</summary>
		private void ToggleViewsPane()
		{
			MainNavBar.Visibility = _lsbPaneButton?.IsChecked == false ? Visibility.Collapsed : Visibility.Visible;
		}

		private void LsbPaneButton_OnClick(object sender, RoutedEventArgs e) => ToggleViewsPane();

		private void RsbPaneButton_OnClick(object sender, RoutedEventArgs e) => ToggleNowPlaying();

		/// <summary>The right sidebar (now playing, lyrics, biography) as the user left it.</summary>
		private void SetNowPlayingState()
		{
			ViewModel.NowPlayingVisible = HeliumGlobal.Instance.RsbVisible;
			ViewModel.RsbVisible = HeliumGlobal.Instance.RsbVisible;
			RsbExpander.IsExpanded = HeliumGlobal.Instance.RsbVisible;
			if (_rsbPaneButton != null)
				_rsbPaneButton.IsChecked = HeliumGlobal.Instance.RsbVisible;
		}

		private void OnWaveFormVisibility(bool visible)
		{
			NewWaveFormUserControl.Visibility = visible ? Visibility.Visible : Visibility.Collapsed;
			ViewModel.ShowWaveFormMenuItem = visible;
		}

		/// <summary>The play queue docked in the right sidebar, or shown as its own view (Options: PlayQueueIsDocked).</summary>
		private void HandlePlayQueueEmbedding(bool forceNavigate) => MainRsbControl.HandlePlayQueueEmbedding(forceNavigate);

		private void ChangeToAlbumsViewAction() => ShowAlbumsView(NoFilter);

		private void ShowPlayQueueViewAction() => ShowPlayQueueView();

		/// <summary>
		/// The play queue went into the right sidebar; while the main view showed it, that view leaves it (a control
		/// has one parent).
		/// </summary>
		private void OnPlayQueueDockedAction()
		{
			if (GlobalViewStates.ActiveViewType == ViewTypes.PlayQueue)
				GoBackOrDefault();
		}

		/// <summary>The player's picture shows the visualizations (the shader page) as the main view.</summary>
		private void ShaderViewClick() => Navigate(new NavigationRequest { Page = NavPageType.Visualizations });

		private void TheatreModeClick(object sender, RoutedEventArgs e) => Navigate(new NavigationRequest { Page = NavPageType.Theatre });

		/// <summary>The toolbar's side (Options or the toolbar's menu) changes on the view model.</summary>
		private void OnViewModelPropertyChanged(object sender, PropertyChangedEventArgs e)
		{
			if (e.PropertyName != nameof(MainVm.ToolbarDock))
				return;

			HeliumGlobal.Instance.ToolbarDock = ViewModel.ToolbarDock;
			ApplyToolbarDock(ViewModel.ToolbarDock);
		}

		private void ApplyToolbarDock(ToolbarDock dock)
		{
			DockPanel.SetDock(MainToolbar, dock switch
			{
				ToolbarDock.Right => Dock.Right,
				ToolbarDock.Bottom => Dock.Bottom,
				ToolbarDock.Left => Dock.Left,
				_ => Dock.Top
			});
			MainToolbar.Orientation = dock is ToolbarDock.Left or ToolbarDock.Right ? Orientation.Vertical : Orientation.Horizontal;
		}

		/// <summary>The player's and the navigation bar's picture of the playing album, read again.</summary>
		private void ForceUpdatePlayerImageAction()
		{
			if (_player.CurrentTrack != null)
				HandleAlbumPictureChanged(_player.CurrentTrack.AlbumId);
		}

		/// <summary>Options: the window's title runs the playing track's artist and title one letter on each tick.</summary>
		private void ScrollWindowTitle()
		{
			var title = _player.WindowTitle + "   ";
			_titleScrollOffset = (_titleScrollOffset + 1) % title.Length;
			Header = title.Substring(_titleScrollOffset) + title.Substring(0, _titleScrollOffset);
		}

		/// <summary>The files added, updated and removed by the last library update (the desktop alert's text).</summary>
		private static string GetAddUpdateInformation()
		{
			var app = (App)Application.Current;
			return $"{app.AddedFiles} added, {app.UpdatedFiles} updated, {app.RemovedFiles} removed";
		}

		private void RefreshTagDownloaderOnClick(object sender, RadRoutedEventArgs e)
		{
			ServiceLocator.Instance.HeliumDownloadPluginEngine.ReloadPlugins();
			MenuBuilder.BuildTagDownloaderMenu(_tagDownloaderMenuItem, RefreshTagDownloaderOnClick, ViewModel);
		}

		private void GeneralPluginItemOnClick(object sender, RadRoutedEventArgs e)
		{
			// The menu item's tag is the plug-in's position in the general plug-ins (MenuBuilder.BuildGeneralPluginsMenu).
			if ((sender as RadMenuItem)?.Tag is int pluginIndex)
				GeneralPluginHelper.StartGeneralPluginByIndex(pluginIndex);
		}

		/// <summary>
		/// Options: download artist information. The playing track's artist gets its Discogs profile when none is
		/// stored yet; a failure only logs.
		/// </summary>
		private async Task AutoDownloadArtistInfoIfNeededAsync(int artistId)
		{
			try
			{
				var existingProfile = await GeneralBusiness.GeneralBusinessFactory(ConnectionProps, _log, FromGenerator).GetIdItemAsync(11, artistId);
				if (!string.IsNullOrEmpty(existingProfile))
					return;

				var discogsPlugin = ServiceLocator.Instance.HeliumDownloadPluginEngine.AvailablePlugins.FirstOrDefault(x => x.PluginName == "Discogs plug-in");
				if (discogsPlugin == null)
					return;

				var vm = new Helium.App.UserControls.EmbeddedArtistEdit.EditArtistVm();
				await vm.Populate(artistId);
				if (vm.Artist == null)
					return;

				var artist = await discogsPlugin.DownloadArtistInformation(new PluginArtist { Name = vm.Artist.ArtistName, DiscogsArtistId = vm.DiscogsArtistId }, CancellationToken.None);
				if (artist == null)
					return;

				await vm.SetDownloadedDataAsync(artist);
				await vm.StoreChanges();
				await EventAggregator.PublishAsync(new ArtistUpdatedEvent { ArtistId = artistId });
			}
			catch (Exception ex)
			{
				_log.Warning($"AutoDownloadArtistInfoIfNeededAsync: {ex.Message}");
			}
		}

		/// <summary>
		/// Options: analyse audio automatically. Every library track without a BPM or a temperature is analysed in the
		/// background and the result stored; the status bar shows the progress (AudioAnalysisProgressEvent).
		/// </summary>
		public static Task StartAudioAnalysisOrchestratorAsync()
		{
			return Task.Run(async () =>
			{
				var business = ServiceLocator.Instance.AudioAnalysisBusiness;
				var tracks = ServiceLocator.Instance.TracksCache.Data.Values.Where(t => t.Bpm <= 0 || t.Temperature <= 0).ToList();
				var done = 0;
				foreach (var track in tracks)
				{
					try
					{
						var result = await business.AnalyzeAsync(track, CancellationToken.None);
						if (result != null)
							await business.SaveResultAsync(track, result, track.Bpm > 0, track.Temperature > 0);
					}
					catch (Exception ex)
					{
						ServiceLocator.Instance.Log.Warning($"Audio analysis of {track.Filename} failed: {ex.Message}");
					}

					done++;
					ServiceLocator.Instance.EventAggregator.Publish(new AudioAnalysisProgressEvent { Completed = done, Total = tracks.Count });
				}
			});
		}
	}
}
