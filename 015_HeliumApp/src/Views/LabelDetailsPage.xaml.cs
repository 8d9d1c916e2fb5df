/*
 * Shows one record label's details in three switchable panels (its albums, a biography and its
 * sublabels) and turns selection, keyboard, double-click and drag actions into navigation or album
 * commands. Label data is loaded when OnEvent receives a LabelSelected event. The result is stored
 * in the page's own view model and its album and sublabel lists are copied into two
 * application-wide view models that back the discography and sublabel grids. Selection changes are
 * mirrored into both view models, so the members exposed through ISelectedFile,
 * ISelectionPropagator and IActiveVm act on what the user has picked.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using Helium.Abstractions.Interfaces.Models;
using Helium.Abstractions.Types;
using Helium.App.Classes;
using Helium.App.Helpers;
using ISelectedFile = Helium.App.Interfaces.ISelectedFile;
using Helium.App.Types;
using Helium.App.ViewModels;
using Helium.Models;
using NeonScripting;
using Helium.Models.Types;
using System.Windows.Input;
using Telerik.Windows.Controls;
using Telerik.Windows.DragDrop;
using GiveFeedbackEventArgs = Telerik.Windows.DragDrop.GiveFeedbackEventArgs;
using Helium.App.Models.Types;
using Helium.App.Infrastructure.Commands;
using Helium.App.Infrastructure.Interfaces;
using Helium.App.Models.Helpers;

namespace Helium.App.Views
{
    /// <summary>
    /// Interaction logic for LabelDetailsPage.xaml
    /// </summary>
    public partial class LabelDetailsPage : Page, IEventListener, ISelectionPropagator, ISelectFile, ISelectedFile, IStatusbar, IActiveVm
    {
        /// <summary>
        /// Application-wide view model taken from the application resources; it backs the sublabel
        /// grid and receives this page's sublabel list and selection.
        /// </summary>
        private readonly LabelViewVm _labelViewVm;
        /// <summary>
        /// Application-wide album view model; it backs the discography grid and supplies every
        /// command used by the shortcuts and CommandByKey.
        /// </summary>
        private readonly AlbumViewModel _albumVm;
        /// <summary>
        /// Page-owned view model holding the loaded label, its albums, sublabels, biography and
        /// current selections.
        /// </summary>
        private readonly LabelDetailsVm _vm;

        #region constructor

        /// <summary>
        /// The constructor wires the tab buttons, binds the shared view models, maps shortcuts and
        /// registers drag handlers on both lists.
        /// </summary>
        public LabelDetailsPage()
        {
            InitializeComponent();

            // The page passes itself for both constructor arguments.
            _vm = new LabelDetailsVm(this, this);

            //setting up the navlinkbuttons
            DiscographyButton.OnSelected += (sender, args) =>
            {
                // The three nav buttons behave as tabs: each handler marks only its own button
                // selected, shows only its grid and clears the status bar.
                DiscographyButton.IsSelected = true;
                BiographyButton.IsSelected = false;
                SublabelsButton.IsSelected = false;

                DiscographyGrid.Visibility = Visibility.Visible;
                BiographyGrid.Visibility = Visibility.Collapsed;
                SublabelsGrid.Visibility = Visibility.Collapsed;
                GeneralAppHelpers.GetMainWindow.UpdateStatusBar(string.Empty);
            };

            BiographyButton.OnSelected += (sender, args) =>
            {
                DiscographyButton.IsSelected = false;
                BiographyButton.IsSelected = true;
                SublabelsButton.IsSelected = false;

                DiscographyGrid.Visibility = Visibility.Collapsed;
                BiographyGrid.Visibility = Visibility.Visible;
                SublabelsGrid.Visibility = Visibility.Collapsed;
                GeneralAppHelpers.GetMainWindow.UpdateStatusBar(string.Empty);
            };

            SublabelsButton.OnSelected += (sender, args) =>
            {
                DiscographyButton.IsSelected = false;
                BiographyButton.IsSelected = false;
                SublabelsButton.IsSelected = true;

                DiscographyGrid.Visibility = Visibility.Collapsed;
                BiographyGrid.Visibility = Visibility.Collapsed;
                SublabelsGrid.Visibility = Visibility.Visible;
                GeneralAppHelpers.GetMainWindow.UpdateStatusBar(string.Empty);
            };

            DataContext = _vm;

            // The 'as' cast gives null if the resource is missing or of another type, so the
            // BindInterfaces call below would then throw; both resources must exist before this
            // page is built.
            _albumVm = Application.Current.Resources["AlbumViewModel"] as AlbumViewModel;
            DiscographyGrid.DataContext = _albumVm;
            _albumVm.BindInterfaces(null, this);

            _labelViewVm = Application.Current.Resources["LabelViewVm"] as LabelViewVm;
            SublabelsGrid.DataContext = _labelViewVm;
            _labelViewVm.BindInterfaces(null, this);

            ImageUserControl.EnableContextMenu();

            // This must come after _albumVm is assigned, because the shortcut table reads that
            // view model's commands.
            bindShortCuts();


            // Both lists get the same drag handlers; OnDragInit uses _vm.SelectedAlbum whichever
            // list raised it.
            DragDropManager.AddDragInitializeHandler(lb, OnDragInit);
            DragDropManager.AddGiveFeedbackHandler(lb, OnGiveFeedback);

            DragDropManager.AddDragInitializeHandler(lbLabels, OnDragInit);
            DragDropManager.AddGiveFeedbackHandler(lbLabels, OnGiveFeedback);

        }

        #endregion

        #region dragdrop

        private void OnDragInit(object sender, DragInitializeEventArgs e)
        {
            var business = ServiceLocator.Instance.AlbumViewBusiness;

            // With no album selected the event is marked handled and no track payload is built.
            if (_vm.SelectedAlbum == null)
            {
                e.Handled = true;
            }
            else
            {
                // The album's tracks are fetched by id and passed, with the album-and-artist name,
                // to the shared drag helper.
                var tracks = business.GetTracksForAlbum(_vm.SelectedAlbum.AlbumId);
         
                GeneralAppHelpers.OnDragInit(e,tracks.ToList(),_vm.SelectedAlbum.AlbumNameWithArtist);
            }
        }

        private void OnGiveFeedback(object sender, GiveFeedbackEventArgs e)
        {
            GeneralAppHelpers.OnGiveFeedback(e);
        }

        #endregion

        #region events and key handling

        /// <summary>
        /// Maps key commands to album commands on the album list only; it is called again on
        /// OptionsUpdated so changed key settings take effect.
        /// </summary>
        private void bindShortCuts()
        {
            var dictionary = new Dictionary<AvailableKeyCommands, RelayCommand>
            {
                {AvailableKeyCommands.TagEditor, _albumVm.TagEditorCommand},
                {AvailableKeyCommands.AdvancedTagEditor, _albumVm.AteCommand},
                {AvailableKeyCommands.DefaultTagEditor, _albumVm.DefaultTagEditorCommand},
                {AvailableKeyCommands.Play, _albumVm.PlayCommand},
                {AvailableKeyCommands.PlayNext, _albumVm.EnqueueNextCommand},
                {AvailableKeyCommands.EnqueueLast, _albumVm.EnqueueLastCommand},
            };

            KeyMapper.MapCommandToKeys(lb, dictionary);
        }

        //handling events
        public async void OnEvent(EventTypes eventType, int value = -1, string data = "", bool bdata = false,
            DateTime? date = null, object dataObject=null)
        {
            // Root is hidden while the label loads and shown again once every panel has been
            // filled, and the view always resets to the discography tab.
            if (eventType == EventTypes.LabelSelected)
            {
                Root.Visibility = Visibility.Collapsed;
                GeneralAppHelpers.ActiveViewType = ViewTypes.LabelDetails;
                EventBroadcaster.Instance.BroadcastEvent(EventTypes.ViewChanged);

                DiscographyButton.IsSelected = true;
                BiographyButton.IsSelected = false;
                SublabelsButton.IsSelected = false;

                DiscographyGrid.Visibility = Visibility.Visible;
                BiographyGrid.Visibility = Visibility.Collapsed;
                SublabelsGrid.Visibility = Visibility.Collapsed;

                var lbu = ServiceLocator.Instance.LabelViewBusiness;

                // value carries the label id; with the default of -1 the lookup runs with that id.
                var label = await lbu.GetSpecificLabel(value);

                // When the full lookup returns nothing, the code falls back to GetLabelOnly for
                // the same id, so _vm.Label is still set before its Profile is read below.
                if (label.Count > 0)
                    _vm.Label = label.First();
                else
                    _vm.Label = lbu.GetLabelOnly(value);            

                _vm.Profile = _vm.Label.Profile;

                _vm.Refresh(_vm.Label);

                // The label id is remembered globally once loading succeeds.
                HeliumGlobal.Instance.LastLabelId = _vm.Label.LabelId;
            
                TbBio.Html = _vm.FormattedBio;

                // The album list goes both to the shared album view model, so its commands see
                // these albums, and directly to the list box as its items source.
                _albumVm.Albums = _vm.Albums;

                lb.ItemsSource = _vm.Albums;

                _labelViewVm.Labels = _vm.SubLabelss;

                lbLabels.ItemsSource = _vm.SubLabelss;
            
                Root.Visibility = Visibility.Visible;

                GeneralAppHelpers.GetMainWindow.UpdateStatusBar(string.Empty);
                GeneralAppHelpers.GetMainWindow.EnableNavigationButtons(true);
            }
            else if (eventType == EventTypes.RedrawAlbumView)
            {
                // Only re-reads the existing items; nothing is fetched again.
                lb.Items.Refresh();
            }
            else if (eventType == EventTypes.OptionsUpdated)
            {
                bindShortCuts();
            }
        }

        /// <summary>
        /// Reloads the current label and its albums in place; it does nothing when no label has
        /// been loaded yet.
        /// </summary>
        public async void Rebind()
        {
            if (_vm.Label == null) return;

            var lbu = ServiceLocator.Instance.LabelViewBusiness;

            var label = await lbu.GetSpecificLabel(_vm.Label.LabelId);

            // An empty result means the label id no longer resolves, so the main window switches
            // to the albums view with empty filter arguments.
            if (!label.Any())
            {
                GeneralAppHelpers.GetMainWindow.ShowAlbumsView(new NavFilterArguments(),true);
            }
            else
            {
                _vm.Label = label.First();
                // Only the albums are re-bound here; the biography and sublabel lists are left as
                // they were.
                _vm.Refresh(_vm.Label);

                _albumVm.Albums = _vm.Albums;
                lb.ItemsSource = _vm.Albums;
            }
        }

        private void Lb_OnSelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // The cast yields null when nothing is selected, which clears the selection in both
            // view models.
            _vm.SelectedAlbum = (HeliumAlbum)lb.SelectedItem;
            _albumVm.SelectedAlbum = (HeliumAlbum)lb.SelectedItem;
        }

        private void ShowSelectedAlbum()
        {
            var album = (HeliumAlbum)lb.SelectedItem;
            if (album == null) return;
            GeneralAppHelpers.GetMainWindow.ShowAlbumsDetails(album.AlbumId, true);
        }

        /// <summary>
        /// One handler serves both lists; which action runs depends on the selected tab, not on the
        /// list that raised the event.
        /// </summary>
        private void OnMouseDoubleClick(object sender, RoutedEventArgs e)
        {
            if (DiscographyButton.IsSelected)
            {
                if (lb.SelectedItem != null) ShowSelectedAlbum();
            }
            else if (SublabelsButton.IsSelected)
            {
                if (lbLabels.SelectedItem != null) ShowSelectedLabel();
            }


        }

        /// <summary>
        /// Selects at most one album: the first whose AlbumId equals id. If none matches, the
        /// selection stays empty. Every item is cast to HeliumAlbum.
        /// </summary>
        public void PerformProgrammaticSelect(int id)
        {
            lb.SelectedItems.Clear();
            foreach (var x in lb.Items)
            {
                HeliumAlbum album = (HeliumAlbum) x;
                if (album.AlbumId == id)
                {
                    lb.SelectedItems.Add(x);
                    break;
                }
            }
        }
        #endregion

        #region picture handling

        /// <summary>
        /// Delegates to the shared picture-file dialog helper with the given starting path.
        /// </summary>
        public string SelectFile(string defaultPath)
        {
            return SelectPictureFileHelper.SelectFile(defaultPath);
        }

        #endregion

        #region loaded and unloaded

        private void LabelDetailsPage_OnLoaded(object sender, RoutedEventArgs e)
        {
            GeneralAppHelpers.ActiveViewType = ViewTypes.LabelDetails;

            // Double-click handlers are attached on Loaded and removed on Unloaded, so each load
            // has exactly one handler.
            lb.AddHandler(MouseDoubleClickEvent, new RoutedEventHandler(OnMouseDoubleClick));
            lbLabels.AddHandler(MouseDoubleClickEvent, new RoutedEventHandler(OnMouseDoubleClick));
            EventBroadcaster.Instance.BroadcastEvent(EventTypes.ViewChanged);
        }

        private void Page_OnUnloaded(object sender, RoutedEventArgs e)
        {
            // A new delegate still removes the earlier one, because delegates to the same instance
            // method on the same target compare equal.
            lb.RemoveHandler(MouseDoubleClickEvent, new RoutedEventHandler(OnMouseDoubleClick));
            lbLabels.RemoveHandler(MouseDoubleClickEvent, new RoutedEventHandler(OnMouseDoubleClick));

        }

        #endregion

        private void Lb_OnKeyDown(object sender, KeyEventArgs e)
        {
            // altonly is true when any of Ctrl, Alt, Shift or Windows is held. For example, plain
            // Enter gives false and opens the album, while Shift+Enter gives true and the key is
            // left unhandled.
            bool altonly = !((Keyboard.Modifiers & ModifierKeys.Control) != ModifierKeys.Control &&
                            (Keyboard.Modifiers & ModifierKeys.Alt) != ModifierKeys.Alt
                            &&
                            (Keyboard.Modifiers & ModifierKeys.Shift) != ModifierKeys.Shift)
                           || (Keyboard.Modifiers & ModifierKeys.Windows) == ModifierKeys.Windows;


            if (e.Key == Key.Return && !altonly)
            {
                // Marking the key handled keeps Enter from reaching other handlers once the album
                // is opened.
                e.Handled = true;
                ShowSelectedAlbum();                
            }
        }

        #region ISelectedFile

        public IMFileList SelectedFiles
        {
            get { return _vm.SelectedFiles; }
        }

        public string SelectedFile
        {
            // Always empty on this page.
            get { return string.Empty; }
        }

        public IEnumerable<INeonTrack> SelectedNeonTracks
        {
            get { return _albumVm.SelectedNeonTracks; }
        }

        public IEnumerable<INeonAlbum> SelectedNeonAlbums
        {
            // Returns all albums held by the album view model, not only the selected ones.
            get { return _albumVm.Albums;}
        }

        public IEnumerable<INeonArtist> SelectedNeonArtists
        {
            // Always an empty list; this page exposes no artists.
            get { return new List<HeliumArtist>(); }
        }

        public INeonAlbum SelectedAlbum
        {
            get { return _vm.SelectedAlbum; }
        }

        public RelayCommand ActiveExecScriptCommand
        {
            get { return _albumVm.ExecScriptCommand; }
        }

        public RelayCommand ActiveSetReleaseTypeCommand
        {
            get { return _albumVm.SetReleaseTypeCommand; }
        }

        public IMFileList AllFilesInView
        {
            get { return _albumVm.AllFilesInView; }
        }

        public void InvokeSelectColumns()
        {
        }

        #endregion

        #region ISelectionPropagator

        /// <summary>
        /// With multi-select enabled, only albums flagged IsSelected are returned; otherwise every
        /// album of the label is returned.
        /// </summary>
        public IEnumerable<HeliumAlbum> SelectedAlbums => HeliumGlobal.Instance.MultiSelectAlbums ? _vm.Albums.Where(x => x.IsSelected) : _vm.Albums;

        public IEnumerable<HeliumArtist> SelectedArtists
        {
            get;
        }

        #endregion

        #region sublabels

        private void LbLabels_OnSelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // The sublabel selection is mirrored into both view models, just as the album
            // selection is.
            _vm.SelectedLabel = (HeliumLabel)lbLabels.SelectedItem;
            _labelViewVm.SelectedLabel= (HeliumLabel)lbLabels.SelectedItem;
        }

        private void LbLabels_OnKeyDown(object sender, KeyEventArgs e)
        {
            // Same modifier test as the album list: only Enter with no Ctrl, Alt, Shift or Windows
            // key opens the selected sublabel.
            bool altonly = !((Keyboard.Modifiers & ModifierKeys.Control) != ModifierKeys.Control &&
                            (Keyboard.Modifiers & ModifierKeys.Alt) != ModifierKeys.Alt
                            &&
                            (Keyboard.Modifiers & ModifierKeys.Shift) != ModifierKeys.Shift)
                           || (Keyboard.Modifiers & ModifierKeys.Windows) == ModifierKeys.Windows;


            if (e.Key == Key.Return && !altonly)
            {
                e.Handled = true;
                ShowSelectedLabel();
            }
        }

        private void ShowSelectedLabel()
        {
            var lab = (HeliumLabel)lbLabels.SelectedItem;
            if (lab == null) return;
            // Opens the label details view for the chosen sublabel's id.
            GeneralAppHelpers.GetMainWindow.ShowLabelDetails(lab.LabelId, true);
        }

        #endregion

        #region statusbar

        public string StatusbarText
        {
            get
            {
                // Text is built only on the discography tab. With 12 albums it is "12" followed by
                // the translated words for "albums" and "shown". On other tabs it is empty.
                if (DiscographyButton.IsSelected)
                    return $"{_albumVm.Albums.Count} {TranslationHelper.GetString("albums",StringCasing.Normal)} {TranslationHelper.GetString("shown", StringCasing.Normal)}";
                else return string.Empty;
            }
        }

        #endregion

        #region IActiveVm

        public ViewModelBase ViewModel  => _vm;
        
        /// <summary>
        /// Looks up an album command by its name. The table is rebuilt on every call from the album
        /// view model's current commands, and any key not listed returns null.
        /// </summary>
        public RelayCommand CommandByKey(string key)
        {
            var dictionary = new Dictionary<string, RelayCommand>
            {
                { "EnqueueNextCommand", _albumVm.EnqueueNextCommand },
                { "EnqueueLastCommand", _albumVm.EnqueueLastCommand },

                { "AddToPlaylistCommand", _albumVm.AddToPlaylistCommand },

                {"TagEditorCommand", _albumVm.TagEditorCommand},
                {"RenameAlbumCommand", _albumVm.RenameAlbumCommand},

                {"ChangePictureCommand", _albumVm.ChangePictureCommand},
                { "DownloadAlbumPictureCommand", _albumVm.DownloadAlbumPictureCommand },
                { "ClearPictureCommand", _albumVm.ClearPictureCommand },
                { "ViewOriginalCommand", _albumVm.ViewOriginalCommand },
                { "SaveAlbumPictureToTagsCommand", _albumVm.SaveAlbumPictureToTagsCommand },

                { "ExploreFolderCommand", _albumVm.ExploreFolderCommand },
                { "BrowseFolderInMeCommand", _albumVm.BrowseFolderInMeCommand },
                { "DeleteCommand", _albumVm.DeleteCommand },

                { "EditReviewCommand", _albumVm.EditReviewCommand },
            };

            if (dictionary.ContainsKey(key))
                return dictionary[key];

            return null;
        }

        /// <summary>
        /// Does nothing on this page.
        /// </summary>
        public void ToggleQuickTagEditor(bool change = true)
        {
            
        }

        #endregion
        
    }
}
