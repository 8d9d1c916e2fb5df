/*
 * Shows a year list beside a results area. Picking a year loads that year's tracks through the
 * page view model and its albums through the shared AlbumViewModel, then shows either the albums
 * list or an embedded TracksPage. The busy flag on the view model drops overlapping loads, and
 * Refresh restores the picked year by matching its number after a reload. The public selection and
 * command properties forward to the album view model or the tracks page, depending on which tab
 * the view model records as active. OnEvent reacts to application-wide events such as options or
 * quick tag editor changes.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media.Animation;
using System.Windows.Navigation;
using System.Windows.Threading;
using Helium.App.Helpers;

using ISelectedFile = Helium.App.Interfaces.ISelectedFile;
using Helium.App.Models.Types;

using Helium.App.Types;
using Helium.App.UserControls;
using Helium.App.ViewModels;

using Helium.Models;
using Helium.Models.Types;
using NeonScripting;
using Helium.Abstractions.Interfaces.Models;
using Helium.App.Infrastructure.Commands;
using Helium.App.Infrastructure.Interfaces;
using Helium.App.Models.Helpers;

namespace Helium.App.Views
{
	/// <summary>
	/// Interaction logic for YearsPage.xaml
	/// </summary>
	public partial class YearsPage : Page, IEventListener, ISelectFile, ISelectedFile, IStatusbar
	{
		/// <summary>
		/// One TracksPage is created per YearsPage and is hosted in TracksFrame for the tracks tab.
		/// </summary>
		private readonly TracksPage _tracksPage = new TracksPage("YearPage");
		private readonly AlbumViewModel _albumVm;
		private readonly YearPageVm _vm;
		private Storyboard _sb;

		public YearsPage()
		{
			InitializeComponent();
			// The view model raises SetAnimationState with a bool, and the handler passes it on to
			// start or stop the progress disc storyboard.
			_vm = new YearPageVm(this);
			_sb = FindResource("ProgressDiscStoryboardYears") as Storyboard;
			_vm.SetAnimationState += b =>
			{
				GeneralAppHelpers.SetAnimationState(b, _sb);
			};

			// The album view model comes from application resources, so this page uses the same
			// instance as any other code that reads that resource key.
			_albumVm = Application.Current.Resources["AlbumViewModel"] as AlbumViewModel;
			AlbumsRoot.DataContext = _albumVm;
			_albumVm.BindInterfaces(null, this);


			DataContext = _vm;
			TracksFrame.NavigationUIVisibility = NavigationUIVisibility.Hidden;

			// we don't need to observe updates from the quicktageditor here.
			_tracksPage.NoViewChangeEvent = true;

			// The tracks page is set up before it is navigated to, so it is shown with the
			// adjusted filter and without its view mode menu.
			_tracksPage.AdjustFilterForTrackViews(true);
			_tracksPage.HideViewModeMenu();
			TracksFrame.NavigationService.Navigate(_tracksPage);

			AlbumsListBox.AddHandler(Control.MouseDoubleClickEvent, new RoutedEventHandler(AlbumListboxOnMouseDoubleClick));

			// A saved width below 10 counts as unset and is replaced by 224. For example, 0
			// becomes 224 and 150 is kept.
			var lcw = HeliumGlobal.Instance.YearsLeftSidebarWidth;
			if (lcw < 10)
				lcw = 224;

			LSB.Width = new GridLength(lcw);

			AlbumsButton.OnSelected += (sender, args) => { ShowAlbums(); };
            TracksButton.OnSelected += (sender, args) => { ShowTracks(); };

            bindShortCuts();

			// Dragging from the albums list is handled through Telerik's drag and drop manager,
			// not WPF's own drag events.
			Telerik.Windows.DragDrop.DragDropManager.AddDragInitializeHandler(this.AlbumsListBox, OnDragInit);
			Telerik.Windows.DragDrop.DragDropManager.AddGiveFeedbackHandler(this.AlbumsListBox, OnGiveFeedback);
		}

		#region Dragging

		private void OnDragInit(object sender, Telerik.Windows.DragDrop.DragInitializeEventArgs e)
		{
			var albumViewBusiness = ServiceLocator.Instance.AlbumViewBusiness;
			// A drag carries every track of the selected album. Nothing is set up when no album is
			// selected or the lookup returns null.
			if (_albumVm.SelectedAlbum != null)
			{
				var tracks = albumViewBusiness.GetTracksForAlbum(_albumVm.SelectedAlbum.AlbumId);
				if (tracks != null)
				GeneralAppHelpers.OnDragInit(e, tracks.ToList(), _albumVm.SelectedAlbum.AlbumNameWithArtist);
			}
		}

		private void OnGiveFeedback(object sender, Telerik.Windows.DragDrop.GiveFeedbackEventArgs e)
		{
			GeneralAppHelpers.OnGiveFeedback(e);
		}

		#endregion

		private void bindShortCuts()
        {
            // The shortcuts are attached to AlbumsListBox only, so they act while the album list
            // has focus. OnEvent calls this again on OptionsUpdated so that changed key bindings
            // take effect.
            var shortCuts = new Dictionary<AvailableKeyCommands, RelayCommand>
            {
                {AvailableKeyCommands.EditAlbumTag, _albumVm.TagEditorCommand},
                {AvailableKeyCommands.TagAwareEdit, _albumVm.AteCommand},
                {AvailableKeyCommands.EditorDefaultDirectory, _albumVm.DefaultTagEditorCommand},
                {AvailableKeyCommands.PlaySelected, _albumVm.PlayCommand},
                {AvailableKeyCommands.EnqueueSelectedNext, _albumVm.EnqueueNextCommand},
                {AvailableKeyCommands.Enqueue, _albumVm.EnqueueLastCommand}
            };

            KeyMapper.MapCommandToKeys(AlbumsListBox, shortCuts);
        }

        /// <summary>
        /// Called when the year shortcut is pressed, or when the porgram has just been opened
        /// We dont need to refresh the years list. YearList can handle its own refresh.
        /// </summary>
        public void GlobalRefresh()
		{
			// The selection is cleared before the reload, and the loaded flag stops
			// YearPage_OnLoaded from refreshing a second time.
			_vm.SelectedItem = null;
			_vm.Refresh();

			_isLoaded = true;
		}

		private bool _needsRefresh = false;
		/// <summary>
		/// This only sets the flag. The refresh itself happens the next time the page is loaded.
		/// </summary>
		public void SetNeedsRefresh()
		{
			_needsRefresh = true;
		}

		private bool _isLoaded = false;
		/// <summary>
		/// Called from sql tag aware actions. We dont need to refresh the years list. YearList can handle its own refresh.
		/// </summary>
		public void Refresh()
		{
			// -1 means no year was picked. After the reload, the same year number is picked again
			// in the list box, which raises YearListbox_OnSelectionChanged and reloads the
			// results. If that year is gone, FirstOrDefault returns null and the selection is
			// cleared.
			var selectedYear = -1;
			if (_vm.SelectedItem != null)
				selectedYear = _vm.SelectedItem.Year;

			_vm.Refresh();

			if (selectedYear > 0)
			{
				var yr = _vm.Years.FirstOrDefault(x => x.Year == selectedYear);
				YearListbox.SelectedItem = yr;
			}
			else
				SearchGrid.Visibility = Visibility.Hidden;

			_needsRefresh = false;
		}

		public string SelectFile(string defaultPath)
		{
			return SelectPictureFileHelper.SelectFile(defaultPath);
		}

		/// <summary>
		/// Each event type is checked in turn, and only ShowYears returns early. Because the method
		/// is async void, a caller does not wait for the awaited result update.
		/// </summary>
		public async void OnEvent(EventTypes eventType, int value = -1, string data = "", bool bdata = false, DateTime? date = default(DateTime?), object dataObject = null)
		{
			if (eventType == EventTypes.ShowYears)
			{
				// The years are loaded on first use, then the year whose number equals value is
				// picked. An unknown year gives null.
				if (_vm.Years == null)
					_vm.Refresh();

				var year = _vm.Years.FirstOrDefault(x => x.Year == value);
				_vm.SelectedItem = year;
				YearListbox.SelectedItem = year;
				return;
			}

			if (eventType == EventTypes.RedrawAlbumView)
			{
				AlbumsListBox.Items.Refresh();
			}

			// Outside the Years view, the stored quick tag width is applied to the tracks page
			// column.
			if (eventType == EventTypes.QtResized)
			{
				var viewType = GeneralAppHelpers.ActiveViewType;
				if (viewType == ViewTypes.Years)
					return;

				var aw = HeliumGlobal.Instance.MyComputerQtWidth;
				_tracksPage.QtColumnDef.Width = new GridLength(aw);
			}

			if (eventType == EventTypes.QtTemplateChanged)
			{
				_tracksPage.QuickTagUserControl.Populate();
			}

			// When another view is active, the tracks page's quick tag editor is toggled with
			// change set to false.
			if (eventType == EventTypes.QuickTagEditorChanged)
			{
				if (GeneralAppHelpers.ActiveViewType != ViewTypes.Years)
				{
					ToggleQuickTagEditor(false);
				}
			}

			if (eventType == EventTypes.OptionsUpdated)
			{
				bindShortCuts();

				await UpdateResults();
			}

		}

		private void AlbumListboxOnMouseDoubleClick(object sender, RoutedEventArgs e)
		{
			if (AlbumsListBox.SelectedItem != null)
				ShowSelectedAlbum();
		}

		private void EnsureResultsPage()
		{
			// The grid and tabs are shown only if the grid is not already visible.
			if (SearchGrid.Visibility != Visibility.Visible)
			{
				SearchGrid.Visibility = Visibility.Visible;

                SearchTabs.Visibility = Visibility.Visible;
			}
		}

		private void YearPage_OnLoaded(object sender, RoutedEventArgs e)
		{
			// The page refreshes on its first load, or when SetNeedsRefresh was called while it
			// was away.
			if (!_isLoaded || _needsRefresh)
			{
				_isLoaded = true;
				Refresh();
			}

			GeneralAppHelpers.ActiveViewType = ViewTypes.Years;
			GeneralAppHelpers.GetMainWindow.EnableNavigationButtons(true);
		}

		private void UpdateHistoryWithActiveTab()
		{
			// Update the navigationArgs for the view
			var stack = ServiceLocator.Instance.Resolve<Abstractions.Interfaces.INavigationStack>();
			// The active tab is written into the top navigation entry, so returning to this view
			// can restore the tab. Nothing happens when the stack is empty.
			var args = stack.Peek;
			if (args == null)
				return;

			args.SubPage = (int)_vm.ActiveView;
			stack.Poke(args);
		}

		private void ShowAlbums()
		{
			AlbumsButton.IsSelected = true;
			TracksButton.IsSelected = false;
			AlbumsRoot.Visibility = Visibility.Visible;
			TracksFrame.Visibility = Visibility.Collapsed;
			// ShowTracks mirrors this method: buttons, visibility and the recorded view are all
			// swapped together, and the history and status bar are updated.
			_vm.ActiveView = YearView.Albums;

			UpdateHistoryWithActiveTab();
			GeneralAppHelpers.GetMainWindow.UpdateStatusBar("");
		}

		private void ShowTracks()
		{
			AlbumsButton.IsSelected = false;
			TracksButton.IsSelected = true;
			AlbumsRoot.Visibility = Visibility.Collapsed;
			TracksFrame.Visibility = Visibility.Visible;
			_vm.ActiveView = YearView.Tracks;

			UpdateHistoryWithActiveTab();
			GeneralAppHelpers.GetMainWindow.UpdateStatusBar("");
		}

		/// <summary>
		/// Loads results for the selected year: the view model fetches its tracks, the album view
		/// model fetches its albums, and then the tab with content is chosen.
		/// </summary>
		private async Task UpdateResults()
		{
			// A call made while another load is still awaiting is dropped, not queued.
			if (_vm.IsBusy)
				return;

			// The tab is captured before the awaits, so the keep-or-switch decision below uses the
			// tab that was active when loading began.
			var currentView = _vm.ActiveView;

			if (_vm.SelectedItem == null)
			{
				SearchGrid.Visibility = Visibility.Hidden;

				SearchTabs.Visibility = Visibility.Hidden;
				return;
			}

			// IsBusy is reset on both paths after the awaits.
			_vm.IsBusy = true;

			await _vm.SelectItem();
			await _albumVm.GetAlbumsFromYear(_vm.SelectedItem.Year);

			var hasAlbums = _albumVm.Albums.Count > 0;
			var hasTracks = _vm.Tracks.Count > 0;

			if (!hasAlbums && !hasTracks)
			{
				SearchGrid.Visibility = Visibility.Hidden;

				SearchTabs.Visibility = Visibility.Hidden;
				_vm.IsBusy = false;
				return;
			}


            AlbumsListBox.ItemsSource = _albumVm.Albums;
			_tracksPage.UpdateItemSource(_vm.Tracks);

			// The current tab is kept only if it still has content. For example, the tracks tab
			// with 0 tracks and 3 albums switches to albums. The non-short-circuit & gives the
			// same result here as && on these bools.
			var keepView = false;
			if ((currentView == YearView.Albums) & (_albumVm.Albums.Count > 0))
				keepView = true;

			if ((currentView == YearView.Tracks) & (_vm.Tracks.Count > 0))
				keepView = true;

			if (!keepView)
			{
				if (hasAlbums)
					ShowAlbums();
				else
					ShowTracks();
			}

            // Tab buttons with nothing to show are collapsed.
            AlbumsButton.Visibility = hasAlbums ? Visibility.Visible : Visibility.Collapsed;
            TracksButton.Visibility = hasTracks ? Visibility.Visible : Visibility.Collapsed;

			// we have at least an album or track
			EnsureResultsPage();

			_vm.IsBusy = false;
		}

		private async void YearListbox_OnSelectionChanged(object sender, SelectionChangedEventArgs e)
		{
			// A cleared selection gives null, and UpdateResults then hides the results.
			_vm.SelectedItem = (HeliumYear)YearListbox.SelectedItem;
			await UpdateResults();
		}

		private void ShowSelectedAlbum()
		{
			var album = (HeliumAlbum)AlbumsListBox.SelectedItem;
			if (album == null)
				return;

			GeneralAppHelpers.GetMainWindow.ShowAlbumsDetails(album.AlbumId, true);
		}

		private void AlbumsListbox_OnSelectionChanged(object sender, SelectionChangedEventArgs e)
		{
			_vm.SelectedAlbum = (HeliumAlbum)AlbumsListBox.SelectedItem;
			_albumVm.SelectedAlbum = (HeliumAlbum)AlbumsListBox.SelectedItem;
		}

		private void AlbumsListbox_OnKeyDown(object sender, System.Windows.Input.KeyEventArgs e)
		{
			// Enter opens the album only when no Ctrl, Alt, Shift or Windows key is held. With a
			// modifier, the key is passed on unhandled.
			var modifierKey = ((Keyboard.Modifiers & ModifierKeys.Control) == ModifierKeys.Control)
							  || ((Keyboard.Modifiers & ModifierKeys.Alt) == ModifierKeys.Alt)
							  || ((Keyboard.Modifiers & ModifierKeys.Shift) == ModifierKeys.Shift)
							  || ((Keyboard.Modifiers & ModifierKeys.Windows) == ModifierKeys.Windows);

			if ((e.Key == System.Windows.Input.Key.Return) && (!modifierKey))
			{
				e.Handled = true;
				ShowSelectedAlbum();
			}
		}

		public string SelectedFile
		{
			get
			{
				// A single selected file is reported only for the tracks tab. The albums tab gives
				// an empty string.
				if (_vm.ActiveView == YearView.Tracks)
					return _tracksPage.SelectedFile;

				return string.Empty;
			}
		}

		public IMFileList SelectedFiles
		{
			get
			{
				if (_vm.ActiveView == YearView.Albums)
					return _albumVm.SelectedFiles;

				if (_vm.ActiveView == YearView.Tracks)
					return _tracksPage.SelectedFiles;

				// An empty list is returned when neither tab is recorded as active.
				return new IMFileList();
			}
		}

		private void LSB_OnSizeChanged(object sender, SizeChangedEventArgs e)
		{
			// The width is stored as an int, so any fractional part is cut off.
			HeliumGlobal.Instance.YearsLeftSidebarWidth = (int)LSB.Width.Value;
		}

		public IEnumerable<INeonTrack> SelectedNeonTracks
		{
			get
			{
				if (_vm.ActiveView == YearView.Albums)
					return _albumVm.SelectedNeonTracks;

				if (_vm.ActiveView == YearView.Tracks)
					return _tracksPage.SelectedNeonTracks;

				return null;
			}
		}

		public IEnumerable<Abstractions.Interfaces.Models.INeonAlbum> SelectedNeonAlbums
		{
			// This returns every album of the year, not just the selected ones.
			get { return _albumVm.Albums; }
		}

		public IEnumerable<Abstractions.Interfaces.Models.INeonArtist> SelectedNeonArtists
		{
			// This always returns a new empty list.
			get { return new List<HeliumArtist>(); }
		}

		public Abstractions.Interfaces.Models.INeonAlbum SelectedAlbum
		{
			get { return _albumVm.SelectedAlbum; }
		}

		public RelayCommand ActiveSetReleaseTypeCommand
		{
			get
			{
				if (_vm.ActiveView == YearView.Albums)
					return _albumVm.SetReleaseTypeCommand;
				
				if (_vm.ActiveView == YearView.Tracks)
					return _tracksPage.ActiveSetReleaseTypeCommand;

				return null;
			}
		}

		public IMFileList AllFilesInView
		{
			get
			{
				if (_vm.ActiveView == YearView.Albums)
					return _albumVm.AllFilesInView;

				if (_vm.ActiveView == YearView.Tracks)
					return _tracksPage.AllFilesInView;

				return new IMFileList();
			}
		}

		public void InvokeSelectColumns()
		{
			_tracksPage.InvokeSelectColumns();
		}

		public void ToggleQuickTagEditor(bool change = true)
		{
			_tracksPage.ToggleQuickTagEditor(change);
		}

		public RelayCommand ActiveExecScriptCommand
		{
			get
			{
				if (_vm.ActiveView == YearView.Albums)
					return _albumVm.ExecScriptCommand;

				if (_vm.ActiveView == YearView.Tracks)
					return _tracksPage.ActiveExecScriptCommand;

				return null;
			}
		}

		public IEnumerable<HeliumAlbum> SelectedAlbums
		{
			get
			{
				// With multi-select on, only albums flagged IsSelected are returned. Otherwise all
				// albums of the year are returned.
				if (HeliumGlobal.Instance.MultiSelectAlbums)
					return _albumVm.Albums.Where(x=>x.IsSelected);
				else
					return _albumVm.Albums;
			}
		}
		public IEnumerable<HeliumArtist> SelectedArtists { get; }

		public string StatusbarText
		{
			get
            {
                // The count comes from whichever tab button is selected, with the translated words
                // "albums"/"tracks" and "shown".
                if (AlbumsButton.IsSelected)
                {
                    return $"{_albumVm.Albums.Count} {TranslationHelper.GetString("albums", StringCasing.Normal)} {TranslationHelper.GetString("shown", StringCasing.Normal)}";
                }

                if (TracksButton.IsSelected)
                {
                    return $"{_tracksPage.NumberOfTracks} {TranslationHelper.GetString("tracks", StringCasing.Normal)} {TranslationHelper.GetString("shown", StringCasing.Normal)}";
                }

                return string.Empty;
            }
        }
	}
}
