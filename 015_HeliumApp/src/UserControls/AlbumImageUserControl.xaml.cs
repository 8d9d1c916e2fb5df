/*
 * A WPF album tile that shows an album thumbnail with a hover overlay holding play and "more"
 * buttons, and sends menu choices to commands supplied from outside through dependency properties.
 * Setting AlbumId looks the album up in the business cache, stores it as ActiveAlbum and builds
 * the tooltip. IsSelected and the mouse handlers share two pieces of state: OverlayBorder's
 * visibility and the visibility of the two buttons. A selected tile keeps its overlay and only
 * hides its buttons. Context menus are filled by MenuBuilder each time they open and emptied when
 * they close. Commands run directly here get AlbumId, except ExecScriptCommand, which gets a
 * ScriptExecArgs stamped with it.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Data;
using System.Windows.Input;
using Helium.App.Features.ContextMenuDesigner;
using Helium.App.Helpers;
using Helium.Business;
using Helium.App.Infrastructure.Bootstrapper;
using Helium.App.Infrastructure.Commands;
using Helium.App.Models;
using Helium.App.Models.Types;
using Helium.App.Types;
using Telerik.Windows;
using Telerik.Windows.Controls;
using Helium.Business.Interfaces;
using Helium.Models;

namespace Helium.App.UserControls
{
    /// <summary>
    ///     Interaction logic for AlbumImageUserControl.xaml
    /// </summary>
    public partial class AlbumImageUserControl
    {
        #region Dependancy Properties

        /// <summary>
        /// Registered with a change callback, so selecting or deselecting the tile immediately
        /// restyles OverlayBorder and the buttons. The default is false.
        /// </summary>
        public static readonly DependencyProperty IsSelectedProperty = DependencyProperty.Register("IsSelected",
            typeof(bool),
            typeof(AlbumImageUserControl),
            new FrameworkPropertyMetadata(IsSelectedPropertyChanged));


        /// <summary>
        /// The change callback resolves the album for the new id. WPF calls it only when the value
        /// really changes, so the id must move away from its default of 0 before ActiveAlbum is
        /// set.
        /// </summary>
        public static readonly DependencyProperty AlbumIdProperty = DependencyProperty.Register("AlbumId",
            typeof (int),
            typeof (AlbumImageUserControl),
            new FrameworkPropertyMetadata(AlbumIdPropertyChanged));

        /// <summary>
        /// This and the other RelayCommand properties have no callbacks. They only hold commands
        /// bound from outside, which the click handlers call with AlbumId as the parameter.
        /// </summary>
        public static readonly DependencyProperty PlayCommandProperty = DependencyProperty.Register("PlayCommand",
            typeof (RelayCommand),
            typeof (AlbumImageUserControl),
            new FrameworkPropertyMetadata());

        public static readonly DependencyProperty ChangePictureCommandProperty = DependencyProperty.Register("ChangePictureCommand",
            typeof(RelayCommand),
            typeof(AlbumImageUserControl),
            new FrameworkPropertyMetadata());

        public static readonly DependencyProperty AteCommandProperty = DependencyProperty.Register("AteCommand",
            typeof (RelayCommand),
            typeof (AlbumImageUserControl),
            new FrameworkPropertyMetadata());

        public static readonly DependencyProperty EnqueueNextCommandProperty = DependencyProperty.Register(
            "EnqueueNextCommand",
            typeof (RelayCommand),
            typeof (AlbumImageUserControl),
            new FrameworkPropertyMetadata());

        public static readonly DependencyProperty EnqueueLastCommandProperty = DependencyProperty.Register("EnqueueLastCommand",
            typeof (RelayCommand),
            typeof (AlbumImageUserControl),
            new FrameworkPropertyMetadata());

        public static readonly DependencyProperty DeleteCommandProperty = DependencyProperty.Register("DeleteCommand",
            typeof (RelayCommand),
            typeof (AlbumImageUserControl),
            new FrameworkPropertyMetadata());

        public static readonly DependencyProperty ViewOriginalCommandProperty = DependencyProperty.Register("ViewOriginalCommand",
            typeof(RelayCommand),
            typeof(AlbumImageUserControl),
            new FrameworkPropertyMetadata());

        public static readonly DependencyProperty AddToPlaylistCommandProperty = DependencyProperty.Register("AddToPlaylistCommand",
            typeof(RelayCommand),
            typeof(AlbumImageUserControl),
            new FrameworkPropertyMetadata());

        public static readonly DependencyProperty DownloadPictureCommandProperty = DependencyProperty.Register("DownloadPictureCommand",
            typeof(RelayCommand),
            typeof(AlbumImageUserControl),
            new FrameworkPropertyMetadata());

        public static readonly DependencyProperty ExecScriptCommandProperty = DependencyProperty.Register("ExecScriptCommand",
            typeof(RelayCommand),
            typeof(AlbumImageUserControl),
            new FrameworkPropertyMetadata());

        public static readonly DependencyProperty DropPictureCommandProperty = DependencyProperty.Register("DropPictureCommand",
            typeof(RelayCommand),
            typeof(AlbumImageUserControl),
            new FrameworkPropertyMetadata());

        public static readonly DependencyProperty BrowseFolderInMeCommandProperty = DependencyProperty.Register("BrowseFolderInMeCommand",
            typeof(RelayCommand),
            typeof(AlbumImageUserControl),
            new FrameworkPropertyMetadata());
        
        public static readonly DependencyProperty ClearPictureCommandProperty = DependencyProperty.Register("ClearPictureCommand",
            typeof(RelayCommand),
            typeof(AlbumImageUserControl),
            new FrameworkPropertyMetadata());

        public static readonly DependencyProperty RenameCommandProperty = DependencyProperty.Register("RenameCommand",
            typeof(RelayCommand),
            typeof(AlbumImageUserControl),
            new FrameworkPropertyMetadata());

        public static readonly DependencyProperty SaveAlbumPictureToTagsCommandProperty = DependencyProperty.Register("SaveAlbumPictureToTagsCommand",
            typeof(RelayCommand),
            typeof(AlbumImageUserControl),
            new FrameworkPropertyMetadata());

        public static readonly DependencyProperty NewCollectionCommandProperty = DependencyProperty.Register("NewCollectionCommand",
            typeof(RelayCommand),
            typeof(AlbumImageUserControl),
            new FrameworkPropertyMetadata());

        public static readonly DependencyProperty EditReviewCommandProperty = DependencyProperty.Register("EditReviewCommand",
            typeof(RelayCommand),
            typeof(AlbumImageUserControl),
            new FrameworkPropertyMetadata());


        public static readonly DependencyProperty ToggleMultiselectCommandProperty = DependencyProperty.Register("ToggleMultiselectCommand",
            typeof(RelayCommand),
            typeof(AlbumImageUserControl),
            new FrameworkPropertyMetadata());

        public static readonly DependencyProperty SelectAllCommandProperty = DependencyProperty.Register("SelectAllCommand",
            typeof(RelayCommand),
            typeof(AlbumImageUserControl),
            new FrameworkPropertyMetadata());

        public static readonly DependencyProperty SelectNoneCommandProperty = DependencyProperty.Register("SelectNoneCommand",
            typeof(RelayCommand),
            typeof(AlbumImageUserControl),
            new FrameworkPropertyMetadata());

        public static readonly DependencyProperty LoadPictureFromTagsCommandProperty = DependencyProperty.Register("LoadPictureFromTagsCommand",
            typeof(RelayCommand),
            typeof(AlbumImageUserControl),
            new FrameworkPropertyMetadata());
        #endregion
        #region Properties

        /// <summary>
        /// WPF bindings set the value through SetValue directly and skip this wrapper, so selection
        /// logic belongs in IsSelectedPropertyChanged rather than here.
        /// </summary>
        public bool IsSelected
        {
            get => (bool) GetValue(IsSelectedProperty);
            set => SetValue(IsSelectedProperty, value);
        }

        public int AlbumId
        {
            get => (int) GetValue(AlbumIdProperty);
            set => SetValue(AlbumIdProperty, value);
        }

        /// <summary>
        /// Like every command wrapper below, this only forwards to GetValue/SetValue. It returns
        /// null until a command is bound.
        /// </summary>
        public RelayCommand PlayCommand
        {
            get => (RelayCommand) GetValue(PlayCommandProperty);
            set => SetValue(PlayCommandProperty, value);
        }

        public RelayCommand ChangePictureCommand
        {
            get => (RelayCommand) GetValue(ChangePictureCommandProperty);
            set => SetValue(ChangePictureCommandProperty, value);
        }

        public RelayCommand AteCommand
        {
            get => (RelayCommand) GetValue(AteCommandProperty);
            set => SetValue(AteCommandProperty, value);
        }

        public RelayCommand EnqueueNextCommand
        {
            get => (RelayCommand) GetValue(EnqueueNextCommandProperty);
            set => SetValue(EnqueueNextCommandProperty, value);
        }

        public RelayCommand EnqueueLastCommand
        {
            get => (RelayCommand) GetValue(EnqueueLastCommandProperty);
            set => SetValue(EnqueueLastCommandProperty, value);
        }

        public RelayCommand DeleteCommand
        {
            get => (RelayCommand) GetValue(DeleteCommandProperty);
            set => SetValue(DeleteCommandProperty, value);
        }

        public RelayCommand ViewOriginalCommand
        {
            get => (RelayCommand) GetValue(ViewOriginalCommandProperty);
            set => SetValue(ViewOriginalCommandProperty, value);
        }

        public RelayCommand AddToPlaylistCommand
        {
            get => (RelayCommand) GetValue(AddToPlaylistCommandProperty);
            set => SetValue(AddToPlaylistCommandProperty, value);
        }

        public RelayCommand DownloadPictureCommand
        {
            get => (RelayCommand) GetValue(DownloadPictureCommandProperty);
            set => SetValue(DownloadPictureCommandProperty, value);
        }
        
        public RelayCommand ExecScriptCommand
        {
            get => (RelayCommand) GetValue(ExecScriptCommandProperty);
            set => SetValue(ExecScriptCommandProperty, value);
        }

        public RelayCommand DropPictureCommand
        {
            get => (RelayCommand) GetValue(DropPictureCommandProperty);
            set => SetValue(DropPictureCommandProperty, value);
        }

        public RelayCommand BrowseFolderInMeCommand
        {
            get => (RelayCommand) GetValue(BrowseFolderInMeCommandProperty);
            set => SetValue(BrowseFolderInMeCommandProperty, value);
        }

        public RelayCommand ClearPictureCommand
        {
            get => (RelayCommand) GetValue(ClearPictureCommandProperty);
            set => SetValue(ClearPictureCommandProperty, value);
        }

        public RelayCommand RenameCommand
        {
            get => (RelayCommand) GetValue(RenameCommandProperty);
            set => SetValue(RenameCommandProperty, value);
        }

        public RelayCommand SaveAlbumPictureToTagsCommand
        {
            get => (RelayCommand) GetValue(SaveAlbumPictureToTagsCommandProperty);
            set => SetValue(SaveAlbumPictureToTagsCommandProperty, value);
        }

        public RelayCommand NewCollectionCommand
        {
            get => (RelayCommand) GetValue(NewCollectionCommandProperty);
            set => SetValue(NewCollectionCommandProperty, value);
        }

        public RelayCommand EditReviewCommand
        {
            get => (RelayCommand) GetValue(EditReviewCommandProperty);
            set => SetValue(EditReviewCommandProperty, value);
        }

        public RelayCommand ToggleMultiselectCommand
        {
            get => (RelayCommand) GetValue(ToggleMultiselectCommandProperty);
            set => SetValue(ToggleMultiselectCommandProperty, value);
        }

        public RelayCommand SelectAllCommand
        {
            get => (RelayCommand) GetValue(SelectAllCommandProperty);
            set => SetValue(SelectAllCommandProperty, value);
        }

        public RelayCommand SelectNoneCommand
        {
            get => (RelayCommand) GetValue(SelectNoneCommandProperty);
            set => SetValue(SelectNoneCommandProperty, value);
        }

        public RelayCommand LoadPictureFromTagsCommand
        {
            get => (RelayCommand) GetValue(LoadPictureFromTagsCommandProperty);
            set => SetValue(LoadPictureFromTagsCommandProperty, value);
        }

        /// <summary>
        /// Set only by EnableContextMenu. MainRadContextMenu_OnOpening checks it before building
        /// any items.
        /// </summary>
        private bool ContextMenuEnabled { get; set; }
        #endregion

        #region Source Property Changed
        /// <summary>
        /// The validator accepts every value, including null.
        /// </summary>
        private static bool SourceProperty_Validate(object Value)
        {
            return true;
        }

        /// <summary>
        /// No work is done on change. The AffectsRender flag in the metadata alone causes a
        /// re-render when Source changes.
        /// </summary>
        private static void SourceProperty_PropertyChanged(DependencyObject dobj, DependencyPropertyChangedEventArgs e)
        {
        }

        /// <summary>
        /// The coercion returns the value unchanged.
        /// </summary>
        private static object SourceProperty_CoerceValue(DependencyObject dobj, object Value)
        {
            return Value;
        }

        public string Source
        {
            get => (string) GetValue(SourceProperty);
            set => SetValue(SourceProperty, value);
        }

        /// <summary>
        /// The default is null, and the property is registered with AffectsRender and Journal. The
        /// false argument means bindings are not two-way by default, and bound updates are pushed
        /// on every change.
        /// </summary>
        public static readonly DependencyProperty SourceProperty = DependencyProperty.Register(nameof(Source),
            typeof(string),
            typeof(AlbumImageUserControl),
            new FrameworkPropertyMetadata(null,
                FrameworkPropertyMetadataOptions.AffectsRender | FrameworkPropertyMetadataOptions.Journal,
                SourceProperty_PropertyChanged,
                SourceProperty_CoerceValue,
                false,
                UpdateSourceTrigger.PropertyChanged),
            SourceProperty_Validate);
        #endregion

        #region ALBUM Dependency PRoperty Changed

        /// <summary>
        /// Runs after AlbumId changes. It reads the album from the cache rather than the database,
        /// so the result depends on what the cache holds for that id.
        /// </summary>
        private static void AlbumIdPropertyChanged(DependencyObject dependencyObject,
            DependencyPropertyChangedEventArgs dependencyPropertyChangedEventArgs)
        {
            var album = ServiceLocator.Instance.AlbumViewBusiness.AlbumFromCache((int) dependencyPropertyChangedEventArgs.NewValue);

            // The cast is safe because this callback is registered only on AlbumImageUserControl.
            var ctrl = (AlbumImageUserControl) dependencyObject;
            ctrl.ActiveAlbum = album;
            // When thumbnails are globally disabled, the tooltip is not built, but ActiveAlbum is
            // still set.
            if (!HeliumGlobal.Instance.DisableThumbnails)
                ctrl.AssignToolTip();
        }

        /// <summary>
        /// Builds the tooltip from ActiveAlbum and attaches it to OverlayBorder. If the builder
        /// returns null, any tooltip already attached stays in place.
        /// </summary>
        public void AssignToolTip()
        {
            var tooltip = TooltipHelpers.BuildAlbumTooltip(ActiveAlbum);
            if (tooltip != null)
                ToolTipService.SetToolTip(OverlayBorder, tooltip);
        }

        /// <summary>
        /// Play and More always change visibility together. Hidden keeps their layout space, while
        /// Collapsed removes it.
        /// </summary>
        private static void ButtonsVisiblity(AlbumImageUserControl ctrl, Visibility visibility)
        {
            ctrl.PlayButton.Visibility = visibility;
            ctrl.MoreButton.Visibility = visibility;
        }

        /// <summary>
        /// Shows the selected look only when multi-select is enabled in StyleHelper as well.
        /// Otherwise even a true IsSelected falls through to the plain state.
        /// </summary>
        private static void IsSelectedPropertyChanged(DependencyObject dependencyObject, DependencyPropertyChangedEventArgs dependencyPropertyChangedEventArgs)
        {
            var ctrl = (AlbumImageUserControl)dependencyObject;

            if ((bool)dependencyPropertyChangedEventArgs.NewValue && StyleHelper.EnableMultiSelect)
            {
                // In the selected state, the overlay stays visible with the selected brush as a
                // highlight, and the buttons are hidden but still take up their space.
                ctrl.OverlayBorder.Background = StyleHelper.OverlayBrushSelected;
                ctrl.OverlayBorder.Visibility = Visibility.Visible;
                ButtonsVisiblity(ctrl, Visibility.Hidden);
            }
            else
            {
                // Deselecting restores the normal brush and collapses both the overlay and the
                // buttons, ready for the next hover.
                ctrl.OverlayBorder.Background = StyleHelper.OverlayBrush;
                ctrl.OverlayBorder.Visibility = Visibility.Collapsed;
                ButtonsVisiblity(ctrl, Visibility.Collapsed);

            }

        }

        /// <summary>
        /// Filled by AlbumIdPropertyChanged. It is read by AssignToolTip and by the Loaded handler.
        /// </summary>
        public HeliumAlbum ActiveAlbum { get; set; }

        #endregion

        #region Constructor

        public AlbumImageUserControl()
        {
            InitializeComponent();

            // The "more" button's menu is declared on MoreButton. Hooking its Opening event keeps
            // the overlay visible while the menu is shown.
            var contextMenu = RadContextMenu.GetContextMenu(this.MoreButton);
            if (contextMenu != null) contextMenu.Opening += ContextMenu_Opening;


            // The handler is removed before it is added, so repeated Loaded events (for example
            // when the tile is moved in the visual tree) leave exactly one subscription.
            Loaded += (sender, args) =>
            {
                Dispatcher.ShutdownStarted -= Dispatcher_ShutdownStarted;
                Dispatcher.ShutdownStarted += Dispatcher_ShutdownStarted;
            };
            // Unloading drops the shutdown subscription, so the dispatcher holds no reference to a
            // tile that is no longer shown.
            Unloaded += (sender, args) => { Dispatcher.ShutdownStarted -= Dispatcher_ShutdownStarted; };

        }

        /// <summary>
        /// On dispatcher shutdown, the Opening handler added in the constructor is detached from
        /// the MoreButton menu.
        /// </summary>
        private void Dispatcher_ShutdownStarted(object sender, EventArgs e)
        {
            var contextMenu = RadContextMenu.GetContextMenu(this.MoreButton);
            if (contextMenu != null) contextMenu.Opening -= ContextMenu_Opening;
        }

        /// <summary>
        /// Forces the overlay visible when the menu opens. Otherwise, leaving the image for the
        /// popup could collapse the overlay.
        /// </summary>
        private void ContextMenu_Opening(object sender, RadRoutedEventArgs e)
        {
            this.OverlayBorder.Visibility = Visibility.Visible;
        }
        #endregion

        #region Public Methods

        public void UpdateInfo(HeliumAlbum album)
        {

        }

        #endregion

        /// <summary>
        /// On hover, the overlay and both buttons are shown only if the overlay is not already
        /// visible. A selected tile with hidden buttons is instead handled by
        /// OverlayBorder_OnMouseEnter.
        /// </summary>
        private void img_MouseEnter(object sender, MouseEventArgs e)
        {
            if (this.OverlayBorder.Visibility != Visibility.Visible)
            {
                this.OverlayBorder.Visibility = Visibility.Visible;
                ButtonsVisiblity(this, Visibility.Visible);
            }
        }

        
        /// <summary>
        /// The pointer leaves the image when it moves onto the overlay or the play/more images on
        /// top of it. Those cases count as still inside the tile, so nothing changes.
        /// </summary>
        private void img_MouseLeave(object sender, MouseEventArgs e)
        {
            var mouseOver = Mouse.DirectlyOver as UIElement;
            if (mouseOver != this.OverlayBorder && mouseOver != this.PlayImage && mouseOver != this.MoreImage && this.OverlayBorder.Visibility != Visibility.Collapsed)
            {
                // An unselected tile drops its overlay completely. A selected tile keeps the
                // overlay as its highlight and only hides the buttons.
                if (!IsSelected)
                {
                    this.OverlayBorder.Visibility = Visibility.Collapsed;
                }
                else
                {
                    ButtonsVisiblity(this, Visibility.Hidden);
                }
            }
            
        }
        
        /// <summary>
        /// Mirrors img_MouseLeave from the overlay's side: moving back onto the image keeps the
        /// overlay, and any other target resets it according to the selection state.
        /// </summary>
        private void OverlayBorder_OnMouseLeave(object sender, MouseEventArgs e)
        {
            UIElement mouseOver = Mouse.DirectlyOver as UIElement;
            if (mouseOver != this.img && this.OverlayBorder.Visibility != Visibility.Collapsed)
            {
                if (!IsSelected)
                {
                    this.OverlayBorder.Visibility = Visibility.Collapsed;
                }
                else
                {
                    ButtonsVisiblity(this, Visibility.Hidden);
                }
            }
        }

        /// <summary>
        /// The play button sends the tile's AlbumId to the bound PlayCommand.
        /// </summary>
        private void ButtonBase_OnClick(object sender, RoutedEventArgs e)
        {
            PlayCommand.Execute(AlbumId);
        }

        /// <summary>
        /// Opens the menu attached to MoreButton on a click, rather than waiting for a right-click,
        /// placing it to the left of the button.
        /// </summary>
        private void MoreButton_OnClick(object sender, RoutedEventArgs e)
        {
            var ctxMenu = RadContextMenu.GetContextMenu(MoreButton);

            // When the menu closes, the tile goes back to its resting look: the overlay is
            // collapsed if unselected, or only the buttons are hidden if selected.
            ctxMenu.Closed += (o, args) =>
            {
                UIElement mouseOver = Mouse.DirectlyOver as UIElement;
                if (mouseOver != this.img || mouseOver != this.PlayButton || mouseOver != this.MoreButton ||
                    mouseOver != this.ButtonPanel)
                {
                    if (!IsSelected)
                    {
                        if (OverlayBorder.Visibility != Visibility.Collapsed)
                        {
                            OverlayBorder.Visibility = Visibility.Collapsed;
                        }
                    }
                    else
                    {
                        ButtonsVisiblity(this, Visibility.Hidden);
                    }
                }
            };

            ctxMenu.PlacementTarget = MoreButton;
            ctxMenu.Placement = PlacementMode.Left;
            ctxMenu.IsOpen = true;

            // Set after opening, so the overlay stays up while the popup has the pointer.
            this.OverlayBorder.Visibility = Visibility.Visible;
        }

        /// <summary>
        /// Builds a map from integer menu codes to the currently bound commands and leaves the
        /// actual dispatch to GeneralAppHelpers.HandleAlbumMenu. The map is rebuilt on each click,
        /// so rebinding a command takes effect right away.
        /// </summary>
        private async void RadMenuItem_OnClick(object sender, Telerik.Windows.RadRoutedEventArgs e)
        {
            // Codes 0 to 5 and 7 to 18 match the cases of RadMenuItem_OnClickOld; for example, an
            // item tagged 3 maps to ChangePictureCommand. Entries with null carry no command of
            // their own.
            var commands = new Dictionary<int, RelayCommand>
            {
                {0, EnqueueNextCommand},
                {1, EnqueueLastCommand},
                {2, AteCommand},
                {3, ChangePictureCommand},
                {4, ViewOriginalCommand},
                {5, DeleteCommand},
                {6, null},
                {7, AddToPlaylistCommand},
                {8, DownloadPictureCommand},
                {9, BrowseFolderInMeCommand},
                {10, ClearPictureCommand},
                {11, RenameCommand},
                {12, SaveAlbumPictureToTagsCommand},
                {13, NewCollectionCommand},
                {14, EditReviewCommand},
                {15, ToggleMultiselectCommand},
                {16, SelectAllCommand},
                {17, SelectNoneCommand},
                {18, LoadPictureFromTagsCommand},
                {19, null},
                {20, null},
                {21, null},
                {22, ExecScriptCommand},
                {24, null}
            };

            // The clicked item's Tag is passed as is. It may be an int code or an argument object,
            // depending on how MenuBuilder created the item.
            await GeneralAppHelpers.HandleAlbumMenu(((RadMenuItem) sender).Tag, AlbumId, commands);
            
        }

        /// <summary>
        /// Dispatches on the runtime type of the item's Tag. Script, collection and release-type
        /// items carry argument objects, and every other item is expected to carry a boxed int
        /// code.
        /// </summary>
        private async void RadMenuItem_OnClickOld(object sender, Telerik.Windows.RadRoutedEventArgs e)
        {
            var tag = ((RadMenuItem) sender).Tag;

            if (tag is ScriptExecArgs)
            {
                // Stamps this tile's AlbumId onto the args object held by the menu item before
                // running the script command. This changes that tag object in place.
                var args = (ScriptExecArgs)tag;
                args.Id = AlbumId;
                ExecScriptCommand.Execute(args);
            }
            else if (tag is AlbumCollectionArgs)
            {
                List<HeliumAlbum> selectedAlbums;
                // In the SelectedImages view, only this tile's cached album is used. Every other
                // view takes the main window's current selection.
                if (GeneralAppHelpers.ActiveViewType == ViewTypes.SelectedImages)
                {
                    selectedAlbums = new List<HeliumAlbum>();
                    selectedAlbums.Add(ServiceLocator.Instance.AlbumViewBusiness.AlbumFromCache(AlbumId));
                }
                else
                {
                    selectedAlbums = (await GeneralAppHelpers.GetMainWindow.SelectedAlbumsAsync()).ToList();
                }

                var args = (AlbumCollectionArgs) tag;
                var albumViewBusiness = ServiceLocator.Instance.AlbumViewBusiness;
                // The per-album loop runs only when multi-select is on and something is selected.
                // IsSet means the album is already in the collection, so the click removes it, and
                // otherwise the album is added.
                if (HeliumGlobal.Instance.MultiSelectAlbums && selectedAlbums.Any())
                {
                    foreach (var album in selectedAlbums)
                    {
                        if (args.IsSet)
                        {
                            albumViewBusiness.RemoveAlbumFromCollection(args.CollectionId, album.AlbumId);
                        }
                        else
                        {
                            await albumViewBusiness.AddAlbumToCollectionAsync(args.CollectionId, album.AlbumId);
                        }
                    }

                    // After a bulk change, a single AlbumCollectionsChanged event is broadcast
                    // with args.AlbumId, not one event per album.
                    Classes.EventBroadcaster.Instance.BroadcastEvent(EventTypes.AlbumCollectionsChanged, args.AlbumId);
                }
                else
                {
                    // The single-album path uses the album id carried in the args rather than this
                    // tile's AlbumId, and broadcasts AlbumCollectionChanged.
                    if (args.IsSet)
                    {
                        albumViewBusiness.RemoveAlbumFromCollection(args.CollectionId, args.AlbumId);
                    }
                    else
                    {
                        await albumViewBusiness.AddAlbumToCollectionAsync(args.CollectionId, args.AlbumId);
                    }

                    Classes.EventBroadcaster.Instance.BroadcastEvent(EventTypes.AlbumCollectionChanged, args.AlbumId);
                }
            }
            else if (tag is AteReltypeItem)
            {
                List<HeliumAlbum> selectedAlbums;
                // The albums are chosen the same way as for collections: just this tile in the
                // SelectedImages view, otherwise the main window's selection.
                if (GeneralAppHelpers.ActiveViewType == ViewTypes.SelectedImages)
                {
                    selectedAlbums = new List<HeliumAlbum>();
                    selectedAlbums.Add(ServiceLocator.Instance.AlbumViewBusiness.AlbumFromCache(AlbumId));
                }
                else
                {
                    selectedAlbums = (await GeneralAppHelpers.GetMainWindow.SelectedAlbumsAsync()).ToList();
                }

                var args = (AteReltypeItem)tag;
                // Without multi-select, or with an empty selection, only the album named in the
                // args gets the release type.
                if (HeliumGlobal.Instance.MultiSelectAlbums && selectedAlbums.Any())
                {
                    foreach (var album in selectedAlbums)
                    {
                        // The release type goes through the album menu's SetReleaseType action. Each
                        // album is updated in turn.
                        await GeneralAppHelpers.HandleAlbumMenuByAction(CustomContextMenuItemAction.SetReleaseType, args.ReleaseType, album.AlbumId);
                    }
                }
                else
                {
                    await GeneralAppHelpers.HandleAlbumMenuByAction(CustomContextMenuItemAction.SetReleaseType, args.ReleaseType, args.AlbumId);
                }
            }
            else
            {

                // The unboxing cast throws InvalidCastException if the Tag is anything other than
                // a boxed int.
                switch ((int)tag)
                {
                    case 0:
                        EnqueueNextCommand.Execute(AlbumId);
                        break;
                    case 1:
                        EnqueueLastCommand.Execute(AlbumId);
                        break;
                    case 2:
                        AteCommand.Execute(AlbumId);
                        break;
                    case 3:
                        ChangePictureCommand.Execute(AlbumId);
                        break;
                    case 4:
                        ViewOriginalCommand.Execute(AlbumId);
                        break;
                    case 5:
                        DeleteCommand.Execute(AlbumId);
                        break;
                    case 6:
                        // Loads the album to get its folder path and opens that folder in Windows
                        // Explorer.
                        var album = (await ServiceLocator.Instance.AlbumViewBusiness.GetSpecificAlbum(AlbumId)).First();
                        if (album != null)
                        {
                            GeneralAppHelpers.OpenWindowsExplorer(album.AlbumPath, true);
                        }

                        break;
                    case 7:
                        AddToPlaylistCommand.Execute(AlbumId);
                        break;
                    case 8:
                        DownloadPictureCommand.Execute(AlbumId);
                        break;
                    case 9:
                        BrowseFolderInMeCommand.Execute(AlbumId);
                        break;
                    case 10:
                        ClearPictureCommand.Execute(AlbumId);
                        break;
                    case 11:
                        RenameCommand.Execute(AlbumId);
                        break;
                    case 12:
                        SaveAlbumPictureToTagsCommand.Execute(AlbumId);
                        break;
                    case 13:
                        NewCollectionCommand.Execute(AlbumId);
                        break;
                    case 14:
                        EditReviewCommand.Execute(AlbumId);
                        break;
                    case 15:
                        ToggleMultiselectCommand.Execute(AlbumId);
                        break;
                    case 16:
                        SelectAllCommand.Execute(AlbumId);
                        break;
                    case 17:
                        SelectNoneCommand.Execute(AlbumId);
                        break;
                    case 18:
                        // This is the only case that uses a null-conditional call, so an unbound
                        // LoadPictureFromTagsCommand is silently ignored.
                        LoadPictureFromTagsCommand?.Execute(AlbumId);
                        break;
                }
            }
        }

        /// <summary>
        /// Builds the items of the "more" menu each time it opens, passing RadMenuItem_OnClick as
        /// the click handler. RadContextMenu_OnClosed empties the menu again afterwards.
        /// </summary>
        private void RadContextMenu_OnOpening(object sender, RadRoutedEventArgs e)
        {
            MenuBuilder.BuildAlbumsMenu(sender as RadContextMenu, DeleteCommand, RadMenuItem_OnClick, AlbumId, EditReviewCommand, true, false, false);
        }

        /// <summary>
        /// The right-click menu created by EnableContextMenu. Each call replaces it with a new
        /// instance.
        /// </summary>
        private RadContextMenu _ctxMenu;

        /// <summary>
        /// Opt-in right-click menu on RootGrid. The Opening hook and the flag must both be set for
        /// MainRadContextMenu_OnOpening to fill the menu.
        /// </summary>
        public void EnableContextMenu()
        {
            _ctxMenu = new RadContextMenu();
            _ctxMenu.Opening += MainRadContextMenu_OnOpening;
            RadContextMenu.SetContextMenu(RootGrid, _ctxMenu);
            ContextMenuEnabled = true;
        }

        /// <summary>
        /// Uses the same builder and arguments as the "more" menu, so right-click and the button
        /// offer the same items.
        /// </summary>
        private void MainRadContextMenu_OnOpening(object sender, RadRoutedEventArgs e)
        {
            if (!ContextMenuEnabled) return;
            
            MenuBuilder.BuildAlbumsMenu(sender as RadContextMenu, DeleteCommand, RadMenuItem_OnClick, AlbumId, EditReviewCommand, true, false, false);
        }

        /// <summary>
        /// Anything dropped on the tile goes to the drop helper together with DropPictureCommand
        /// and this album's id.
        /// </summary>
        private void RootGrid_OnDrop(object sender, DragEventArgs e)
        {
            GeneralAppHelpers.ProcessDrop(e.Data, DropPictureCommand, AlbumId);
        }

        /// <summary>
        /// Sizes the thumbnail as a square, using ThumbnailWidth for both width and height.
        /// </summary>
        private void AlbumImageUserControl_OnLoaded(object sender, RoutedEventArgs e)
        {
            this.img.Width = StyleHelper.ThumbnailWidth;
            this.img.Height = StyleHelper.ThumbnailWidth;

            // UpdateInfo is called only when AlbumId has already resolved an album by the time the
            // tile loads.
            if (ActiveAlbum != null)
                UpdateInfo(ActiveAlbum);
        }

        /// <summary>
        /// Brings the buttons back when the pointer enters the overlay. This mainly matters for a
        /// selected tile, whose buttons were left Hidden.
        /// </summary>
        private void OverlayBorder_OnMouseEnter(object sender, MouseEventArgs e)
        {
            if (this.PlayButton.Visibility != Visibility.Visible)
            {
                ButtonsVisiblity(this, Visibility.Visible);
            }
        }

        /// <summary>
        /// Detaches the click handler and clears Tag, Command and CommandParameter on each item.
        /// The menu therefore keeps no album-specific state between uses.
        /// </summary>
        private void RadContextMenu_OnClosed(object sender, RoutedEventArgs e)
        {
            var menu = sender as RadContextMenu;
            
            foreach (var item in menu.Items)
            {
                if (item is RadMenuItem)
                {
                    (item as RadMenuItem).Click -= RadMenuItem_OnClick;
                    (item as RadMenuItem).Tag = null;
                    (item as RadMenuItem).Command = null;
                    (item as RadMenuItem).CommandParameter = null;
                }
            }
            // Emptying the menu means the next Opening rebuilds it from scratch for the current
            // AlbumId.
            menu.Items.Clear();
        }

    }
}
