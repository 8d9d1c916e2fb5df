/*
 * Edits the tags of a set of audio files through a track list control whose view model holds one
 * tag item per file, while this window adds an album pane, a download pane and save and cancel
 * handling. On load the view model loads its data on a worker thread; when all files form one
 * album, the album pane fields are filled from the first tag, and later edits in them are copied
 * to every tag item. A download asks the first track-info plugin for matching albums. The plugin
 * reports each match through TrackUpdateCallback and then sends a completed marker, which starts
 * one detail download per match and fills the results list as each one finishes. Selecting a
 * result applies its album data to the pane and the track list, and OK saves tags and picture on a
 * worker thread before closing.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Animation;
using Helium.App.Types;
using BrateRix.Abstractions;
using Helium.App.Models;
using Helium.App.ViewModels;
using TextBox = System.Windows.Controls.TextBox;
using Helium.App.ContentDatasources;
using Helium.App.Helpers;
using Helium.Models;
using Helium.App.UserControls;
using Helium.App.Classes;
using BrateRix.Abstractions.Entities;
using BrateRix.Abstractions.Interfaces;
using Telerik.Windows.Controls;
using Helium.App.Models.Helpers;

namespace Helium.App.Dialogs
{
    /// <summary>
    /// Interaction logic for TagEditor.xaml
    /// </summary>
    public partial class TagEditor : RadWindow, ITrackCallback
    {
        /// <summary>
        /// Progress storyboard taken from the window resources; it is handed to
        /// GeneralAppHelpers.SetAnimationState whenever the view model raises SetAnimationState.
        /// </summary>
        readonly Storyboard _sb;

        /// <summary>
        /// Token source for the running download; invokeDownload creates one for the search,
        /// downloadResults replaces it for the detail downloads and sets it back to null when they
        /// end.
        /// </summary>
        private CancellationTokenSource cts;

        /// <summary>
        /// Track-info plugin used by the last search or selection; processItem calls it for every
        /// detail download.
        /// </summary>
        private IHeliumPlugin plugin;

        /// <summary>
        /// Album details fetched on demand when a result is selected whose details were not
        /// downloaded yet.
        /// </summary>
        PluginAlbumInformation resp;

        /// <summary>
        /// Assigned in DownloadButtonBase_OnClick; invokeDownload and ResultsLb_OnSelectionChanged
        /// read plugins from it.
        /// </summary>
        private IPluginEngine pluginEngine;

        /// <summary>
        /// One entry per search result, pairing the result's Id in AlbumResults with the plugin's
        /// result Id as Url; cleared at each new search and read by AccessTheWebAsync to start one
        /// download per entry.
        /// </summary>
        private readonly List<DownloadTrackInformationWindow.ProcessItem> processItems = new List<DownloadTrackInformationWindow.ProcessItem>();

        public TagEditor()
        {

            // Must run first, since the resource lookup and every named control below come from
            // the XAML.
            InitializeComponent();

            // The as cast leaves the field null if the resource is missing or is not a Storyboard.
            _sb = this.FindResource("ProgressDiscStoryboardTe") as Storyboard;
            
            TrackListControl.ViewModel.SetAnimationState += b => GeneralAppHelpers.SetAnimationState(b, _sb);
            
            TrackListControl.SetViewMode(TracklistViewMode.TagEditor);
            
            this.Owner = System.Windows.Application.Current.MainWindow;
            // The XAML bindings resolve against the track list's view model, not against this
            // window.
            this.DataContext = TrackListControl.ViewModel;
            // Lets the view model trigger the same save-and-close path as the OK button.
            TrackListControl.ViewModel.ApplyChangesAction += () => { OkButton_Click(this, new RoutedEventArgs()); };
            this.ResultsLb.ItemsSource = TrackListControl.ViewModel.AlbumResults;
            AnimationManager.SetAnimationSelector(SwitchMenu, null);
            AnimationManager.SetAnimationSelector(ExtractMenu, null);
            // Starts with the download pane collapsed; this also remembers the pane's current
            // width, or 200 if it is 10 or less, for when it is shown again.
            adjustDownloadPane(false);
            
            GaTracker.Instance.ScreenHit(GaScreenNames.TagEditor);
        }


        /// <summary>
        /// Set the file list hold files to be tagged.
        /// </summary>
        public void SetFileList(IMFileList fileList)
        {
			// The view model keeps the list; TagEditor_OnLoaded then has it load its data before
			// any tag is shown.
			TrackListControl.ViewModel.FileList = fileList;
		}
        
        /// <summary>
        /// Saves the current text of each album pane field into the ContentDataSources list whose
        /// key matches the Tag given to that field's AlbumItemHelper in TagEditor_OnLoaded; release
        /// type and year are not stored.
        /// </summary>
        void StoreAlbumPaneContents()
        {
            ContentDataSources.Instance.AddToList("TE_ALBUM", AP_AlbumCombo.Text);
            ContentDataSources.Instance.AddToList("TE_ALBUMSUBTITLE", AP_AlbumSubtitleCombo.Text);
            ContentDataSources.Instance.AddToList("TE_ALBUMARTIST", AP_AlbumArtistCombo.Text);
            ContentDataSources.Instance.AddToList("TE_GENRE", AP_Genre.Text);
            ContentDataSources.Instance.AddToList("TE_LABEL", AP_Label.Text);
            ContentDataSources.Instance.AddToList("TE_CATALOGNUMBER", AP_CatalogNumber.Text);
            ContentDataSources.Instance.AddToList("TE_ALBUM_SORT_ORDER", AP_AlbumSortOrder.Text);
            ContentDataSources.Instance.AddToList("TE_ALBUM_ARTIST_SORT_ORDER", AP_AlbumArtistSortOrder.Text);
            ContentDataSources.Instance.AddToList("TE_ALBUM_VER", AP_AlbumVersion.Text);
           
        }

        /// <summary>
        /// Reached from the OK button and from the view model's ApplyChangesAction; closes only
        /// after tags and picture were both written without an exception.
        /// </summary>
        private async void OkButton_Click(object sender, RoutedEventArgs e)
        {

            // While a BPM calculation runs, CanClose shows a warning and the save is skipped.
            if (!CanClose) return;

            DialogResult = true;

            // Disables every input so no edit can change the tags while the save runs.
            Dispatcher.Invoke(delegate
            {
                TrackListControl.ViewModel.IsBusy = true;
                this.Playbar.IsEnabled = false;
                this.ContentGrid.IsEnabled = false;
                DockPanelFunctions.IsEnabled = false;
            });

            // The pane values are only remembered when the album pane applies, that is, when all
            // files form one album.
            if(TrackListControl.ViewModel.IsOneAlbum) StoreAlbumPaneContents();
            BassPlayer.Instance.StopSole();

            // Captured by the worker lambda; it becomes true only if SaveTags and StorePicture
            // both complete, in that order.
            var ok = false;
            // Task.Run keeps the writing off the UI thread, so the error message inside has to be
            // sent back through the Dispatcher.
            await Task.Run(async () =>
            {
                try
                {
                    await TrackListControl.ViewModel.SaveTags(false);
                    await TrackListControl.ViewModel.StorePicture();
                    ok = true;
                }
                catch (Exception ex)
                {
                    this.Dispatcher.Invoke(delegate { MessageBoxWindow.ShowErrorMessage(this.GetType().FullName, ex); });
                }
            });

            if (ok)
            {
                // Tells other listeners that files were tagged before this window closes.
                EventBroadcaster.Instance.BroadcastEvent(EventTypes.FilesTagged, -1);
                this.Close();
            }
            else
            {
                // After a failure the controls come back so the user can retry or cancel.
                TrackListControl.ViewModel.IsBusy = false;
                this.Playbar.IsEnabled = true;
                this.ContentGrid.IsEnabled = true;
                DockPanelFunctions.IsEnabled = true;
            }
        }

        /// <summary>
        /// False, after showing a translated warning, while the view model is calculating BPM; true
        /// otherwise.
        /// </summary>
        bool CanClose
        {
            get
            {
                if (TrackListControl.ViewModel.IsCalculateBpmRunning)
                {
                    MessageBoxWindow.ShowMessage(TranslationHelper.GetString("CalcBpmCloseWarning"), "");
                    return false;
                }

                return true;
            }
        }

        /// <summary>
        /// Closes without saving, unless a BPM calculation blocks it.
        /// </summary>
        private void CancelButton_Click(object sender, RoutedEventArgs e)
        {
            if(CanClose)
                this.Close();
        }

        /// <summary>
        /// Load order: show busy state, restore the saved window layout, load the tag data on a
        /// worker thread, fill the album pane, arrange the panes, then bind the grid and enable the
        /// functions panel.
        /// </summary>
        private async void TagEditor_OnLoaded(object sender, RoutedEventArgs e)
        {
            TrackListControl.EnableGain();
            TrackListControl.ViewModel.IsBusy = true;

            var log = ServiceLocator.Instance.Log;
            var stp = new Stopwatch();

            stp.Start();
            GeneralAppHelpers.RestoreWindowState(this, this.GetType().Name);
            TrackListControl.grid.IsBusy = true;

            // Loading runs on the thread pool while the grid shows its busy indicator; the lines
            // after it continue on the UI thread.
            await Task.Run(() => TrackListControl.ViewModel.LoadData());
            TrackListControl.grid.IsBusy = false;
            // Logs the load time in milliseconds.
            log.Info("Te(1):" + stp.ElapsedMilliseconds);
            stp.Reset();
            // Pane fields are filled only if at least one tag exists and all files form one album,
            // taking every value from the first tag. Text is assigned before Tag, and
            // AP_GenericCombo_OnTextChanged returns early while Tag is null.
            if (TrackListControl.ViewModel.Tags.Count > 0)
            {
                if (TrackListControl.ViewModel.IsOneAlbum)
                {
                    AP_AlbumCombo.Text = TrackListControl.ViewModel.Tags[0].Album;
                    AP_AlbumCombo.Tag = new AlbumItemHelper { Tag = "TE_ALBUM", PropName = "Album" };
                    AP_AlbumCombo.ItemsSource = ContentDataSources.Instance.AlbumCollection;

                    AP_AlbumSubtitleCombo.Text = TrackListControl.ViewModel.Tags[0].AlbumSubtitle;
                    AP_AlbumSubtitleCombo.Tag = new AlbumItemHelper { Tag = "TE_ALBUMSUBTITLE", PropName = "AlbumSubtitle" };
                    AP_AlbumSubtitleCombo.ItemsSource = ContentDataSources.Instance.AlbumSubtitleCollection;

                    AP_AlbumArtistCombo.Text = TrackListControl.ViewModel.Tags[0].AlbumArtist;
                    AP_AlbumArtistCombo.Tag = new AlbumItemHelper { Tag = "TE_ALBUMARTIST", PropName = "AlbumArtist" };
                    AP_AlbumArtistCombo.ItemsSource = ContentDataSources.Instance.AlbumArtistCollection;

                    AP_Genre.Text = TrackListControl.ViewModel.Tags[0].Genre;
                    AP_Genre.Tag = new AlbumItemHelper { Tag = "TE_GENRE", PropName = "Genre" };
                    AP_Genre.ItemsSource = ContentDataSources.Instance.GenreCollection;

                    AP_Label.Text = TrackListControl.ViewModel.Tags[0].Label;
                    AP_Label.Tag = new AlbumItemHelper { Tag = "TE_LABEL", PropName = "Label" };
                    AP_Label.ItemsSource = ContentDataSources.Instance.LabelCollection;

                    // The handler is detached first so that setting SelectedIndex does not write a
                    // release type into every tag; it is attached again further down on every
                    // path. The enum value is used as the index, so the combo items must follow
                    // the enum order.
                    Ap_ReleaseTypeComboBox.SelectionChanged -= Ap_ReleaseTypeComboBox_OnSelectionChanged;
                    Ap_ReleaseTypeComboBox.SelectedIndex = (int)TrackListControl.ViewModel.Tags[0].ReleaseType;
                    Ap_ReleaseTypeComboBox.ItemsSource = ContentDataSources.Instance.ReleaseTypeCollection;

                    AP_CatalogNumber.Text = TrackListControl.ViewModel.Tags[0].CatalogNumber;
                    AP_CatalogNumber.Tag = new AlbumItemHelper { Tag = "TE_CATALOGNUMBER", PropName = "CatalogNumber" };
                    AP_CatalogNumber.ItemsSource = ContentDataSources.Instance.CatalogNumberCollection;

                    AP_ReleaseYear.Value = TrackListControl.ViewModel.Tags[0].ReleaseYear;

                    AP_AlbumSortOrder.Text = TrackListControl.ViewModel.Tags[0].AlbumSortOrder;
                    AP_AlbumSortOrder.Tag = new AlbumItemHelper { Tag = "TE_ALBUM_SORT_ORDER", PropName = "AlbumSortOrder" };
                    AP_AlbumSortOrder.ItemsSource = ContentDataSources.Instance.AlbumSortOrderCollection;

                    AP_AlbumArtistSortOrder.Text = TrackListControl.ViewModel.Tags[0].AlbumArtistSortOrder;
                    AP_AlbumArtistSortOrder.Tag = new AlbumItemHelper { Tag = "TE_ALBUM_ARTIST_SORT_ORDER", PropName = "AlbumArtistSortOrder" };
                    AP_AlbumArtistSortOrder.ItemsSource = ContentDataSources.Instance.AlbumArtistSortOrderCollection;

                    AP_AlbumVersion.Text = TrackListControl.ViewModel.Tags[0].AlbumVersion;
                    AP_AlbumVersion.Tag = new AlbumItemHelper { Tag = "TE_ALBUM_VER", PropName = "AlbumVersion" };
                    AP_AlbumVersion.ItemsSource = ContentDataSources.Instance.AlbumVersionCollection;
                    log.Info("Te(2):" + stp.ElapsedMilliseconds);
                    stp.Reset();
                }
            }

            // With one album, pane visibility comes from the global setting; otherwise the pane
            // and splitter collapse and the content column spans all three columns.
            if (TrackListControl.ViewModel.IsOneAlbum)
            {
                TrackListControl.ViewModel.AlbumPaneVisible = HeliumGlobal.Instance.AlbumPaneVisible;
                AlbumPaneButton.IsChecked = TrackListControl.ViewModel.AlbumPaneVisible;
                setAlbumPaneVisibility();
            }
            else
            {
                // Same collapsed layout as setAlbumPaneVisibility's hidden branch, but without
                // saving any widths.
                GridSplitter.Width = 0;
                AlbumPaneCd.Width = new GridLength(0);
                ContentCd.Width = new GridLength(1, GridUnitType.Star);
                ContentCd.SetValue(Grid.ColumnSpanProperty, 3);
                GridSplitter.Visibility = Visibility.Collapsed;
                AlbumPane.Visibility = Visibility.Collapsed;
            }
           
            Ap_ReleaseTypeComboBox.SelectionChanged += Ap_ReleaseTypeComboBox_OnSelectionChanged;
            
            // The grid is bound only after loading, so it never shows a half-filled list.
            TrackListControl.grid.ItemsSource = TrackListControl.ViewModel.Tags;
            TrackListControl.Visibility = Visibility.Visible;
            DockPanelFunctions.IsEnabled = true;

            TrackListControl.ViewModel.IsBusy = false;
            log.Info("Te(3):" + stp.ElapsedMilliseconds);
        }

        private void SelectColumns_OnClick(object sender, RoutedEventArgs e)
        {
            TrackListControl.SelectColumns();
        }
        
        private void TagEditor_OnPreviewClosed(object sender, WindowPreviewClosedEventArgs e)
        {
        }
        
        /// <summary>
        /// Closes the drop-down button that contains the clicked menu item; ParentOfType gives null
        /// when there is no such ancestor.
        /// </summary>
        void DDButtonBase_OnClick(object sender, RoutedEventArgs e)
        {
            var mi = e.Source as RadMenuItem;
            var dd = mi.ParentOfType<RadDropDownButton>();
            if (dd != null) dd.IsOpen = false;
        }

        /// <summary>
        /// Same closing rule as DDButtonBase_OnClick, for menus that raise ItemClick.
        /// </summary>
        void MenuBase_OnItemClick(object sender, Telerik.Windows.RadRoutedEventArgs e)
        {
            var mi = e.Source as RadMenuItem;
            var dd = mi.ParentOfType<RadDropDownButton>();
            if (dd != null) dd.IsOpen = false;
        }

        /// <summary>
        /// Asks the view model to cancel its running task; any exception from that is ignored.
        /// </summary>
        void CancelButtonBase_OnClick(object sender, RoutedEventArgs e)
        {
            try
            {
                TrackListControl.ViewModel.CancelTask();
            }
            catch
            {
                
            }
        }

        /// <summary>
        /// Pane widths are saved only while the pane is visible; the window state is saved under
        /// the type name, the same key TagEditor_OnLoaded restores from.
        /// </summary>
        void TagEditor_OnClosed(object sender, WindowClosedEventArgs e)
        {
            if(TrackListControl.ViewModel.AlbumPaneVisible)
			{
				HeliumGlobal.Instance.AlbumPaneContentWidth = ContentCd.Width.Value;
				HeliumGlobal.Instance.AlbumPaneRsbWidth = AlbumPaneCd.Width.Value;
			}

			GeneralAppHelpers.SaveWindowState(this, this.GetType().Name);
        }

        /// <summary>
        /// Shared TextChanged handler: writes the combo text into the tag property named by the
        /// combo's AlbumItemHelper, on every tag. For example, text typed into AP_Genre sets Genre
        /// on each file.
        /// </summary>
        void AP_GenericCombo_OnTextChanged(object sender, TextChangedEventArgs e)
		{
			var cbo = (RadComboBox)sender;
			if (cbo.Tag == null) return;
			var helper = (AlbumItemHelper)cbo.Tag;

			foreach (var item in TrackListControl.ViewModel.Tags)
			{
				item.SetPropValue(helper.PropName, cbo.Text);
			}
		}

        
		/// <summary>
		/// Casts the selected index through byte to the release type and applies it to every tag;
		/// an index of -1 becomes 255 after the byte cast in the default unchecked context.
		/// </summary>
		void Ap_ReleaseTypeComboBox_OnSelectionChanged(object sender, SelectionChangedEventArgs e)
		{
			foreach (var tagItem in TrackListControl.ViewModel.Tags)
				tagItem.ReleaseType = (ZalreLia.Abstractions.Types.ReleaseTypes)(Byte)Ap_ReleaseTypeComboBox.SelectedIndex;
		}

		/// <summary>
		/// A cleared year field writes 0 to every tag; the int cast drops any fraction.
		/// </summary>
		void AP_ReleaseYear_OnValueChanged(object sender, RadRangeBaseValueChangedEventArgs e)
		{
            int v = 0;
            if (AP_ReleaseYear.Value.HasValue)
                v = (int)AP_ReleaseYear.Value.Value;
			foreach (var tagItem in TrackListControl.ViewModel.Tags)
				tagItem.ReleaseYear = v;
		}

        /// <summary>
        /// Applies AlbumPaneVisible to the layout and stores the flag globally. Hiding saves the
        /// content width and, only if above 1, the pane width, so a collapsed zero width never
        /// replaces the last real one. Showing restores that width, or 256 when none above 1 was
        /// saved, with a 5-pixel splitter.
        /// </summary>
        void setAlbumPaneVisibility()
        {
            HeliumGlobal.Instance.AlbumPaneVisible = TrackListControl.ViewModel.AlbumPaneVisible;
            if (!TrackListControl.ViewModel.AlbumPaneVisible)
            {
                HeliumGlobal.Instance.ContentWidth = ContentCd.Width.Value;
                if (AlbumPaneCd.Width.Value > 1)
                    HeliumGlobal.Instance.AlbumPaneRsbWidth = AlbumPaneCd.Width.Value;

                GridSplitter.Width = 0;
                AlbumPaneCd.Width = new GridLength(0);
                ContentCd.Width = new GridLength(1, GridUnitType.Star);
                ContentCd.SetValue(Grid.ColumnSpanProperty, 3);

                GridSplitter.Visibility = Visibility.Collapsed;
                AlbumPane.Visibility = Visibility.Collapsed;
            }
            else
            {
                ContentCd.SetValue(Grid.ColumnSpanProperty, 1);
                GridSplitter.Width = 5;
                ContentCd.Width = new GridLength(1, GridUnitType.Star);

                var w = HeliumGlobal.Instance.AlbumPaneRsbWidth;
                if(w <= 1) 
                    w = 256;
                AlbumPaneCd.Width = new GridLength(w);
                
                GridSplitter.Visibility = Visibility.Visible;
                AlbumPane.Visibility = Visibility.Visible;
            }
        }

        /// <summary>
        /// Toggles the view model flag first, because setAlbumPaneVisibility reads it.
        /// </summary>
        private void AlbumPaneButton_OnClick(object sender, RoutedEventArgs e)
        {
            TrackListControl.ViewModel.AlbumPaneVisible = !TrackListControl.ViewModel.AlbumPaneVisible;
            setAlbumPaneVisibility();
        }

        /// <summary>
        /// Showing uses the remembered width, with anything below 10 replaced by 200; hiding
        /// remembers the current width before setting the column to 0. Dragged to 150 and hidden,
        /// the pane reopens at 150; hidden while already 0, it reopens at 200.
        /// </summary>
        void adjustDownloadPane(bool isVisible)
        {
            if(isVisible)
            {
                ResultsLb.Visibility = Visibility.Visible;
                GridSplitterDownload.Visibility = Visibility.Visible;
                if (downloadPaneWidth < 10)
                    downloadPaneWidth = 200;
                DownloadPaneCd.Width = new GridLength(downloadPaneWidth);
            }
            else
            {
                downloadPaneWidth = DownloadPaneCd.Width.Value;
                if (downloadPaneWidth <= 10)
                    downloadPaneWidth = 200;
                ResultsLb.Visibility = Visibility.Collapsed;
                GridSplitterDownload.Visibility = Visibility.Collapsed;
                DownloadPaneCd.Width = new GridLength(0);
            }   
        }

        /// <summary>
        /// Width to reopen the download pane with; adjustDownloadPane keeps it at 10 or more.
        /// </summary>
        private double downloadPaneWidth = 200;


        void DownloadPaneButton_OnClick(object sender, RoutedEventArgs e)
        {
            // IsChecked is nullable, so only an explicit true shows the pane.
            adjustDownloadPane(DownloadPaneButton.IsChecked == true);

        }

        /// <summary>
        /// On leaving a field, capitalizes its text with the capitalization type configured for the
        /// field's list key. If automatic sort order is on, album and album artist then also set
        /// their sort-order field from the new text. Relies on the AlbumItemHelper set in
        /// TagEditor_OnLoaded.
        /// </summary>
        void AP_AlbumCombo_OnLostFocus(object sender, RoutedEventArgs e)
        {
            var cbo = (RadComboBox)sender;
            var helper = (AlbumItemHelper)cbo.Tag;
            if (HeliumGlobal.Instance.CapitalizerActive)
            {
                var wordCap = ServiceLocator.Instance.WordReplacerCapitalizer;
                cbo.Text = wordCap.Process(cbo.Text, (CapitalizationFieldSettings.Instance.GetCapitalizationType(helper.Tag)));
            }

            if (HeliumGlobal.Instance.AutoSetSortOrder)
            {
                if (helper.Tag == "TE_ALBUM")
                    AP_AlbumSortOrder.Text = SortOrderHelper.GetSortOrder(cbo.Text);
                else if (helper.Tag == "TE_ALBUMARTIST")
                    AP_AlbumArtistSortOrder.Text = SortOrderHelper.GetSortOrder(cbo.Text);
            }
            
        }
        
        /// <summary>
        /// Opens the multiple-value editor on the genre text and writes the result back only when
        /// that dialog returns true.
        /// </summary>
        void APEditGenre_OnClick(object sender, RoutedEventArgs e)
        {
             var win = new EditMultipleGenreLabelWindow();
             win.EditMode =  MultipleEditMode.Genre;
             win.Indata = AP_Genre.Text;
             win.ShowDialog();
             if (win.DialogResult == true)
             {
                 AP_Genre.Text = win.ResultContent;
             }
        }
        
        /// <summary>
        /// Same flow as APEditGenre_OnClick, for the label field.
        /// </summary>
        void APEditLabel_OnClick(object sender, RoutedEventArgs e)
        {
            var win = new EditMultipleGenreLabelWindow();
            win.EditMode = MultipleEditMode.Label;
            win.Indata = AP_Label.Text;
            win.ShowDialog();
            if (win.DialogResult == true)
            {
                AP_Label.Text = win.ResultContent;
            }
        }

        /// <summary>
        /// Undo data is created before anything downloads. The artist falls back to the first tag's
        /// Artist; the search starts at once only if both artist and album are known, otherwise a
        /// prefilled input dialog asks for them and nothing happens if it gives no result.
        /// </summary>
        private async void DownloadButtonBase_OnClick(object sender, RoutedEventArgs e)
        {
            // create undo data for all tracks
            TrackListControl.ViewModel.CreateUndoData();
            pluginEngine = ServiceLocator.Instance.PluginEngine;

            var album = AP_AlbumCombo.Text;
            string artist = AP_AlbumArtistCombo.Text;
            if (string.IsNullOrEmpty(artist))
            {
                if(TrackListControl.ViewModel != null && TrackListControl.ViewModel.Tags != null && TrackListControl.ViewModel.Tags.Count > 0)
                    artist = TrackListControl.ViewModel.Tags[0].Artist;
            }

            if (String.IsNullOrEmpty(artist) || String.IsNullOrEmpty(album))
            {
                var input = new DownloadInputHelper { Album = album, Artist = artist };
                var res = DownloadInputWindow.GetDownloadInput(input);
                if (res.GotResult)
                {
                   
                    await this.invokeDownload(res);
                }
            }
            else
            {
                await this.invokeDownload(new DownloadInputHelper() { Album = album, Artist = artist });
            } 
        }

        /// <summary>
        /// Resets the previous results, creates a new token source and starts the search with the
        /// first track-info plugin. Without a plugin nothing further happens; any exception ends
        /// the search without a message.
        /// </summary>
        private async Task invokeDownload(DownloadInputHelper input)
        {
            try
            {
                TrackListControl.ViewModel.DownloadInputHelper = input;
                processItems.Clear();   
                TrackListControl.ViewModel.ClearDownloadData();
                cts = new CancellationTokenSource();
                plugin = pluginEngine.AllTrackInfoPlugins.FirstOrDefault();
                if (plugin != null)
                {
                    this.DownloadPaneButton.IsChecked = true;
                    adjustDownloadPane(true);
                    // Passing this as the callback makes the plugin report each match through
                    // TrackUpdateCallback.
                    await plugin.DownloadTrackinfo(input.Artist, input.Album, cts.Token, this);
                }
            }
            catch
            {
                
            }
          
        }

        /// <summary>
        /// Handles data gathered by plugin
        /// </summary>
        /// <param name="data"></param>
        public async void TrackUpdateCallback(PluginTrackSearchResult data)
        {
            // Each match is appended with Id set to the list count before adding, so Ids run 0, 1,
            // 2 in arrival order and the third match gets Id 2. The completed marker starts the
            // detail downloads for every collected match.
            var vm = TrackListControl.ViewModel;
            if (!data.IsCompleted)
            {
                // init and fill up listview with results
                var item = new PluginTrackSearchResultUi { DownloadItemState = DownloadItemStates.None, Result = data, Id = vm.AlbumResults.Count };
                vm.AlbumResults.Add(item);
                this.processItems.Add(new DownloadTrackInformationWindow.ProcessItem
                {
                    Id = item.Id,
                    Url = item.Result.Id
                });
                    
            }
            else
            {
                // results are in, download meta data
                await downloadResults();
            }
        }
               
        /// <summary>
        /// Uses its own token source, replacing the search one. A cancellation resets the download
        /// items in the view model, other exceptions are dropped, and the field is null afterwards.
        /// </summary>
        private async Task downloadResults()
        {
            this.cts = new CancellationTokenSource();

            try
            {
                await AccessTheWebAsync(this.cts.Token);

            }
            catch (OperationCanceledException)
            {
                TrackListControl.ViewModel.ResetDownloadItems();
            }
            catch (Exception)
            {

            }

            this.cts = null;
        }
        
        /// <summary>
        /// ToList runs processItem for every entry at once, so all downloads start together; the
        /// loop then takes them in order of completion, checks for cancellation between them and
        /// hands each result to the view model. If the finished item is the one selected in the
        /// results list, it is applied straight to the track list.
        /// </summary>
        async Task AccessTheWebAsync(CancellationToken ct)
        {
            var downloadTasksQuery =
                from item in processItems select processItem(item, ct);

            var downloadTasks = downloadTasksQuery.ToList();
            var vm = TrackListControl.ViewModel;
            
            while (downloadTasks.Count > 0)
            {
                ct.ThrowIfCancellationRequested();
                // WhenAny yields the first finished task; removing it keeps it from being handled
                // twice, and awaiting it rethrows any failure, which ends the loop and is handled
                // by downloadResults.
                var firstFinishedTask = await Task.WhenAny(downloadTasks);
                downloadTasks.Remove(firstFinishedTask);
                // show item (texts and image) 
                var item = await firstFinishedTask;
                vm.PopulateFromItem(item);

                if (this.ResultsLb.SelectedItem != null)
                {
                    var si = (PluginTrackSearchResultUi)this.ResultsLb.SelectedItem;
                    if (si.Id == item.Id)
                    {
                        vm.SelectResultItemById(si.Id);
                        updateUiResult();   
                    }
                }   
            }
        }

        /// <summary>
        /// Marks the matching result as downloading, fetches its details by Url and stamps the
        /// result Id on them so PopulateFromItem and the selection check can match them to their
        /// list entry.
        /// </summary>
        private async Task<PluginAlbumInformation> processItem(DownloadTrackInformationWindow.ProcessItem item, CancellationToken ct)
        {
            var vm = TrackListControl.ViewModel;
            var tr = vm.AlbumResults.FirstOrDefault(x => x.Id == item.Id);
            tr.DownloadItemState = DownloadItemStates.Downloading;
            var res = await plugin.DownloadTrackResult(item.Url, string.Empty, ct); 
            res.Id = item.Id;
            return res;
        }

        /// <summary>
        /// Pushes the current AlbumInfo track list into the track list control and restores the
        /// picture; AlbumInfo must already be set.
        /// </summary>
        private void updateUiResult()
        {
            var vm = TrackListControl.ViewModel;
            TrackListControl.AddPluginTracks(vm.AlbumInfo.TrackList);
            vm.RestorePicture();
        }

        /// <summary>
        /// The default entry restores the original data, and an entry still downloading is ignored.
        /// Details not yet fetched are downloaded now without cancellation; any failure shows an
        /// error and stops. Album artist, label, catalog number and year are then either
        /// overwritten or only filled where empty, depending on OverwriteData.
        /// </summary>
        private async void ResultsLb_OnSelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            var item = (PluginTrackSearchResultUi)this.ResultsLb.SelectedItem;
            if (item == null) return;
            
            var vm = TrackListControl.ViewModel;

            if (item.IsDefault)
            {
                vm.RestoreDefaultData();
                return;
            }

            if (item.DownloadItemState == DownloadItemStates.Downloading)
            {
                e.Handled = true;
                return;
            }
            
            if (item.AlbumInformation == null)
            {
                try
                {
                    // First throws when no plugin is registered; that exception is caught below
                    // and shown.
                    plugin = pluginEngine.AllTrackInfoPlugins.First();
                    resp = await plugin.DownloadTrackResult(item.Result.Id, String.Empty, CancellationToken.None);
                    resp.Id = item.Id;
                }
                catch (Exception ex)
                {
                    MessageBoxWindow.ShowErrorMessage(this.GetType().FullName, ex);
                    return;
                }
                vm.PopulateFromItem(resp);
                vm.AlbumInfo = resp;
            }
            else
            {
                vm.AlbumInfo = item.AlbumInformation;
            }

            if (vm.OverwriteData)
            {
                AP_Label.Text = vm.AlbumInfo.Publisher;
                AP_CatalogNumber.Text = vm.AlbumInfo.CatalogNumber;
                AP_ReleaseYear.Value = vm.AlbumInfo.ReleaseYear;
                AP_AlbumArtistCombo.Text = vm.AlbumInfo.AlbumArtist;
            }
            else
            {
                if (String.IsNullOrEmpty(AP_Label.Text))
                    AP_Label.Text = vm.AlbumInfo.Publisher;
                if (String.IsNullOrEmpty(AP_CatalogNumber.Text))
                    AP_CatalogNumber.Text = vm.AlbumInfo.CatalogNumber;
                // With a null Value the lifted comparison is false, so only a year of zero or less
                // is replaced.
                if(AP_ReleaseYear.Value <= 0)
                    AP_ReleaseYear.Value = vm.AlbumInfo.ReleaseYear;
                if (String.IsNullOrEmpty(AP_AlbumArtistCombo.Text))
                    AP_AlbumArtistCombo.Text = vm.AlbumInfo.AlbumArtist;
            }
             
            updateUiResult();
        }

        /// <summary>
        /// Always shows the prefilled input dialog, unlike the download button, which asks only
        /// when artist or album is missing; no undo data is created here.
        /// </summary>
        private async void RefineButtonBase_OnClick(object sender, RoutedEventArgs e)
        {
            var album = AP_AlbumCombo.Text;
            string artist = AP_AlbumArtistCombo.Text;
            if (String.IsNullOrEmpty(artist) && TrackListControl.ViewModel.Tags.Count > 0)
                artist = TrackListControl.ViewModel.Tags[0].Artist;

            var input = new DownloadInputHelper { Album = album, Artist = artist };
            var res = DownloadInputWindow.GetDownloadInput(input);
            if (res.GotResult)
            {
                await this.invokeDownload(res);
            }
        }
        
    }
}
