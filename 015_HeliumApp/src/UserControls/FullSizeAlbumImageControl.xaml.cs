/*
 * Shows an album picture in a WPF user control, with a hover overlay that holds play and "more"
 * buttons, and passes each user action to a command object supplied through a dependency property,
 * usually with AlbumId as the parameter. Mouse enter and leave handlers on the image and the
 * overlay, together with the context menu's Opening and Closed events, decide whether the overlay
 * is shown. The overlay stays up while the pointer is on the image, the overlay or its buttons, or
 * while the menu is open. The menu is rebuilt on every opening, and its item clicks are routed by
 * each item's Tag. Dropped data is passed on with DropPictureCommand, and on load the image is
 * sized from StyleHelper.ThumbnailWidth.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Data;
using System.Windows.Input;
using System.Windows.Media;
using Helium.App.Helpers;
using Helium.App.Types;
using Helium.Models;
using Telerik.Windows;
using Telerik.Windows.Controls;
using Point = System.Windows.Point;
using Size = System.Windows.Size;
using Helium.App.Infrastructure.Commands;
using Helium.App.Infrastructure.Bootstrapper;

namespace Helium.App.UserControls {
	public partial class FullSizeAlbumImageControl : UserControl {
		#region DependencyProperties

		/// <summary>
		/// Source defaults to null and is flagged AffectsRender, so a new picture forces a
		/// re-render. Its callbacks change nothing: validation accepts every value, coercion
		/// returns the input unchanged and the change handler is empty, so whatever is set is what
		/// gets stored.
		/// </summary>
		public static readonly DependencyProperty SourceProperty
			= DependencyProperty.Register("Source", typeof (ImageSource), typeof (FullSizeAlbumImageControl),
				new FrameworkPropertyMetadata(((ImageSource) null),
					FrameworkPropertyMetadataOptions.AffectsRender
					| FrameworkPropertyMetadataOptions.Journal,
					SourceProperty_PropertyChanged,
					SourceProperty_CoerceValue, false,
					UpdateSourceTrigger.PropertyChanged),
				SourceProperty_Validate);


		/// <summary>
		/// The id passed to every album command and to the album lookup. It defaults to 0, and
		/// nothing here checks that it was bound before a command runs.
		/// </summary>
		public int AlbumId {
			get { return (int) GetValue(AlbumIdProperty); }
			set { SetValue(AlbumIdProperty, value); }
		}

		public static readonly DependencyProperty AlbumIdProperty =
			DependencyProperty.Register("AlbumId", typeof (int), typeof (FullSizeAlbumImageControl),
				new FrameworkPropertyMetadata(default(int)));

		/// <summary>
		/// Each command property defaults to null. The handlers below call Execute on them without
		/// checking, so each command must be bound before its button or menu entry is used.
		/// </summary>
		public RelayCommand PlayCommand {
			get { return (RelayCommand) GetValue(PlayCommandProperty); }
			set { SetValue(PlayCommandProperty, value); }
		}

		public static readonly DependencyProperty PlayCommandProperty =
			DependencyProperty.Register("PlayCommand", typeof (RelayCommand), typeof (FullSizeAlbumImageControl),
				new FrameworkPropertyMetadata(default(RelayCommand)));

		public RelayCommand ChangePictureCommand {
			get { return (RelayCommand) GetValue(ChangePictureCommandProperty); }
			set { SetValue(ChangePictureCommandProperty, value); }
		}

		public static readonly DependencyProperty ChangePictureCommandProperty =
			DependencyProperty.Register("ChangePictureCommand", typeof (RelayCommand), typeof (FullSizeAlbumImageControl),
				new FrameworkPropertyMetadata(default(RelayCommand)));

		public RelayCommand AteCommand {
			get { return (RelayCommand) GetValue(AteCommandProperty); }
			set { SetValue(AteCommandProperty, value); }
		}

		public static readonly DependencyProperty AteCommandProperty =
			DependencyProperty.Register("AteCommand", typeof (RelayCommand), typeof (FullSizeAlbumImageControl),
				new FrameworkPropertyMetadata(default(RelayCommand)));

		public RelayCommand EnqueueNextCommand {
			get { return (RelayCommand) GetValue(EnqueueNextCommandProperty); }
			set { SetValue(EnqueueNextCommandProperty, value); }
		}

		public static readonly DependencyProperty EnqueueNextCommandProperty =
			DependencyProperty.Register("EnqueueNextCommand", typeof (RelayCommand), typeof (FullSizeAlbumImageControl),
				new FrameworkPropertyMetadata(default(RelayCommand)));

		public RelayCommand EnqueueLastCommand {
			get { return (RelayCommand) GetValue(EnqueueLastCommandProperty); }
			set { SetValue(EnqueueLastCommandProperty, value); }
		}

		public static readonly DependencyProperty EnqueueLastCommandProperty =
			DependencyProperty.Register("EnqueueLastCommand", typeof (RelayCommand), typeof (FullSizeAlbumImageControl),
				new FrameworkPropertyMetadata(default(RelayCommand)));

		public RelayCommand DeleteCommand {
			get { return (RelayCommand) GetValue(DeleteCommandProperty); }
			set { SetValue(DeleteCommandProperty, value); }
		}

		public static readonly DependencyProperty DeleteCommandProperty =
			DependencyProperty.Register("DeleteCommand", typeof (RelayCommand), typeof (FullSizeAlbumImageControl),
				new FrameworkPropertyMetadata(default(RelayCommand)));

		public RelayCommand ViewOriginalCommand {
			get { return (RelayCommand) GetValue(ViewOriginalCommandProperty); }
			set { SetValue(ViewOriginalCommandProperty, value); }
		}

		public static readonly DependencyProperty ViewOriginalCommandProperty =
			DependencyProperty.Register("ViewOriginalCommand", typeof (RelayCommand), typeof (FullSizeAlbumImageControl),
				new FrameworkPropertyMetadata(default(RelayCommand)));

		public RelayCommand AddToPlaylistCommand {
			get { return (RelayCommand) GetValue(AddToPlaylistCommandProperty); }
			set { SetValue(AddToPlaylistCommandProperty, value); }
		}

		public static readonly DependencyProperty AddToPlaylistCommandProperty =
			DependencyProperty.Register("AddToPlaylistCommand", typeof (RelayCommand), typeof (FullSizeAlbumImageControl),
				new FrameworkPropertyMetadata(default(RelayCommand)));

		public RelayCommand DownloadPictureCommand {
			get { return (RelayCommand) GetValue(DownloadPictureCommandProperty); }
			set { SetValue(DownloadPictureCommandProperty, value); }
		}

		public static readonly DependencyProperty DownloadPictureCommandProperty =
			DependencyProperty.Register("DownloadPictureCommand", typeof (RelayCommand), typeof (FullSizeAlbumImageControl),
				new FrameworkPropertyMetadata(default(RelayCommand)));

		/// <summary>
		/// Unlike the other commands, this one receives a ScriptExecArgs taken from the menu item's
		/// Tag, with its Id set to AlbumId, rather than the bare id.
		/// </summary>
		public RelayCommand ExecScriptCommand {
			get { return (RelayCommand) GetValue(ExecScriptCommandProperty); }
			set { SetValue(ExecScriptCommandProperty, value); }
		}

		public static readonly DependencyProperty ExecScriptCommandProperty
			=
			DependencyProperty.Register("ExecScriptCommand", typeof (RelayCommand), typeof (FullSizeAlbumImageControl),
				new FrameworkPropertyMetadata(default(RelayCommand)));

		/// <summary>
		/// Not called directly; GeneralAppHelpers.ProcessDrop receives it together with the dropped
		/// data and AlbumId.
		/// </summary>
		public RelayCommand DropPictureCommand {
			get { return (RelayCommand) GetValue(DropPictureCommandProperty); }
			set { SetValue(DropPictureCommandProperty, value); }
		}

		public static readonly DependencyProperty DropPictureCommandProperty =
			DependencyProperty.Register("DropPictureCommand", typeof (RelayCommand), typeof (FullSizeAlbumImageControl),
				new FrameworkPropertyMetadata(default(RelayCommand)));

		public RelayCommand RenameAlbumCommand {
			get { return (RelayCommand) GetValue(RenameAlbumCommandProperty); }
			set { SetValue(RenameAlbumCommandProperty, value); }
		}

		public static readonly DependencyProperty RenameAlbumCommandProperty =
			DependencyProperty.Register("RenameAlbumCommand", typeof (RelayCommand), typeof (FullSizeAlbumImageControl),
				new FrameworkPropertyMetadata(default(RelayCommand)));

		public RelayCommand ClearPictureCommand {
			get { return (RelayCommand) GetValue(ClearPictureCommandProperty); }
			set { SetValue(ClearPictureCommandProperty, value); }
		}

		public static readonly DependencyProperty ClearPictureCommandProperty =
			DependencyProperty.Register("ClearPictureCommand", typeof (RelayCommand), typeof (FullSizeAlbumImageControl),
				new FrameworkPropertyMetadata(default(RelayCommand)));

		public RelayCommand BrowseInMusicExplorerCommand {
			get { return (RelayCommand) GetValue(BrowseInMusicExplorerCommandProperty); }
			set { SetValue(BrowseInMusicExplorerCommandProperty, value); }
		}

		public static readonly DependencyProperty BrowseInMusicExplorerCommandProperty =
			DependencyProperty.Register("BrowseInMusicExplorerCommand", typeof (RelayCommand), typeof (FullSizeAlbumImageControl),
				new FrameworkPropertyMetadata(default(RelayCommand)));

		public RelayCommand SaveAlbumPictureToTagsCommand {
			get { return (RelayCommand) GetValue(SaveAlbumPictureToTagsCommandProperty); }
			set { SetValue(SaveAlbumPictureToTagsCommandProperty, value); }
		}

		public static readonly DependencyProperty SaveAlbumPictureToTagsCommandProperty =
			DependencyProperty.Register("SaveAlbumPictureToTagsCommand", typeof (RelayCommand), typeof (FullSizeAlbumImageControl),
				new FrameworkPropertyMetadata(default(RelayCommand)));

		#endregion
		/// <summary>
		/// CLR wrapper over SourceProperty, so bindings and code read and write the same stored
		/// value.
		/// </summary>
		public ImageSource Source {
			get { return (ImageSource) GetValue(SourceProperty); }
			set { SetValue(SourceProperty, value); }
		}

		private static void SourceProperty_PropertyChanged(DependencyObject dobj, DependencyPropertyChangedEventArgs e) {
		}

		private static bool SourceProperty_Validate(object Value) {
			return true;
		}

		private static object SourceProperty_CoerceValue(DependencyObject dobj, object Value) {
			return Value;
		}

		/// <summary>
		/// If MoreButton has a RadContextMenu attached, the overlay is forced visible whenever that
		/// menu opens. Without this, moving the pointer onto the menu would fire the leave handlers
		/// and hide the buttons the menu belongs to.
		/// </summary>
		public FullSizeAlbumImageControl() {
			InitializeComponent();

			var contextMenu = RadContextMenu.GetContextMenu(MoreButton);
			if (contextMenu != null)
				contextMenu.Opening += (sender, args) => {
					OverlayBorder.Visibility = Visibility.Visible;
				};
		}

		/// <summary>
		/// The check avoids setting a value the overlay already has.
		/// </summary>
		private void img_MouseEnter(object sender, MouseEventArgs e) {
			if (OverlayBorder.Visibility != Visibility.Visible)
				OverlayBorder.Visibility = Visibility.Visible;
		}

		/// <summary>
		/// Mouse.DirectlyOver reports where the pointer went. Moving from the image onto the
		/// overlay or its play and more images counts as staying inside, so the overlay is
		/// collapsed only when the pointer leaves for some other element.
		/// </summary>
		private void img_MouseLeave(object sender, MouseEventArgs e) {
			var hit = Mouse.DirectlyOver as UIElement;
			if (hit != OverlayBorder && hit != PlayImage && hit != MoreImage)
				if (OverlayBorder.Visibility != Visibility.Collapsed) {
					OverlayBorder.Visibility = Visibility.Collapsed;
				}
		}

		/// <summary>
		/// The counterpart of img_MouseLeave: leaving the overlay collapses it unless the pointer
		/// went back onto the image. Together the two handlers keep the overlay steady while the
		/// pointer moves between the image and the overlay.
		/// </summary>
		private void OverlayBorder_OnMouseLeave(object sender, MouseEventArgs e) {
			var hit = Mouse.DirectlyOver as UIElement;
			if (hit != img) {
				if (OverlayBorder.Visibility != Visibility.Collapsed) {
					OverlayBorder.Visibility = Visibility.Collapsed;
				}
			}
		}

		/// <summary>
		/// The play button runs PlayCommand with AlbumId boxed as the parameter.
		/// </summary>
		private void ButtonBase_OnClick(object sender, RoutedEventArgs e) {
			PlayCommand.Execute(AlbumId);
		}

		/// <summary>
		/// Opens the attached menu from code, placed to the left of the more button. The method
		/// assumes a menu is attached, because it uses contextMenu without a null check.
		/// </summary>
		private void MoreButton_OnClick(object sender, RoutedEventArgs e) {
			var contextMenu = RadContextMenu.GetContextMenu(MoreButton);

			// When the menu closes, the overlay is collapsed only if the pointer is not on the
			// image, the play or more button, or the button panel. This keeps the buttons visible
			// when the menu is dismissed over them.
			contextMenu.Closed += (o, args) => {
				var hit = Mouse.DirectlyOver as UIElement;
				if (hit != img && hit != PlayButton && hit != MoreButton && hit != ButtonPanel)
					if (OverlayBorder.Visibility != Visibility.Collapsed)
						OverlayBorder.Visibility = Visibility.Collapsed;
			};
			contextMenu.PlacementTarget = MoreButton;
			contextMenu.Placement = PlacementMode.Left;
			contextMenu.IsOpen = true;
			// Forces the overlay visible while the menu is up, as the Opening handler from the
			// constructor also does.
			OverlayBorder.Visibility = Visibility.Visible;
		}

		/// <summary>
		/// Routes a menu item click by its Tag. A ScriptExecArgs goes to ExecScriptCommand. Any
		/// other tag is unboxed to int and matched against MenuHelper.MenuOptions. A null tag or a
		/// tag of another type throws on that cast, and an int that matches no case does nothing.
		/// </summary>
		private async void RadMenuItem_OnClick(object sender, RadRoutedEventArgs e) {
			var o = ((FrameworkElement) sender).Tag;
			if (o is ScriptExecArgs) {
				var scriptArgs = (ScriptExecArgs)o;
				// This writes the id into the same object that is stored in the menu item's Tag,
				// so that object keeps the last album id it was run for.
				scriptArgs.Id = AlbumId;
				ExecScriptCommand.Execute(scriptArgs);
			}
			else
				switch ((int) o) {
					case (int) MenuHelper.MenuOptions.EnqueueNext:
						EnqueueNextCommand.Execute(AlbumId);
						break;
					case (int) MenuHelper.MenuOptions.EnqueueLast:
						EnqueueLastCommand.Execute(AlbumId);
						break;
					case (int) MenuHelper.MenuOptions.Ate:
						AteCommand.Execute(AlbumId);
						break;
					case (int) MenuHelper.MenuOptions.ChangePicture:
						ChangePictureCommand.Execute(AlbumId);
						break;
					case (int) MenuHelper.MenuOptions.ViewOriginal:
						ViewOriginalCommand.Execute(AlbumId);
						break;
					case (int) MenuHelper.MenuOptions.Delete:
						DeleteCommand.Execute(AlbumId);
						break;
					case (int) MenuHelper.MenuOptions.OpenInExplorer:
						// The only action handled here rather than through a command. It awaits
						// the album lookup through ServiceLocator and takes the first match. If
						// the lookup returns nothing, Explorer is not opened.
						var res = await ServiceLocator.Instance.AlbumViewBusiness.GetSpecificAlbum(AlbumId);
						var alb = res.FirstOrDefault();
						if (alb != null) GeneralAppHelpers.OpenWindowsExplorer(alb.AlbumPath, true);
						break;
					case (int) MenuHelper.MenuOptions.AddToPlaylist:
						AddToPlaylistCommand.Execute(AlbumId);
						break;
					case (int) MenuHelper.MenuOptions.DownloadPicture:
						DownloadPictureCommand.Execute(AlbumId);
						break;
					case (int) MenuHelper.MenuOptions.BrowseInMusicExplorer:
						BrowseInMusicExplorerCommand.Execute(AlbumId);
						break;
					case (int) MenuHelper.MenuOptions.ClearPicture:
						ClearPictureCommand.Execute(AlbumId);
						break;
					case (int) MenuHelper.MenuOptions.RenameFolder:
						RenameAlbumCommand.Execute(AlbumId);
						break;
					case (int) MenuHelper.MenuOptions.SavePictureToTags:
						SaveAlbumPictureToTagsCommand.Execute(AlbumId);
						break;
				}
		}

		/// <summary>
		/// Runs on every opening, so the menu entries are rebuilt for the current AlbumId and
		/// DeleteCommand each time. Every entry's click is wired to RadMenuItem_OnClick.
		/// </summary>
		private void RadContextMenu_OnOpening(object sender, RadRoutedEventArgs e) {
			var rcm = sender as RadContextMenu;

			MenuBuilder.BuildAlbumsMenu(rcm, DeleteCommand, RadMenuItem_OnClick, AlbumId, null, true);
		}
		/// <summary>
		/// Passes the raw drop data, DropPictureCommand and the album id to
		/// GeneralAppHelpers.ProcessDrop.
		/// </summary>
		private void RootGrid_OnDrop(object sender, DragEventArgs e) {
			GeneralAppHelpers.ProcessDrop(e.Data, DropPictureCommand, AlbumId);
		}

		/// <summary>
		/// Both Width and Height are set from ThumbnailWidth, so the image is laid out as a square,
		/// for example 200 by 200 when ThumbnailWidth is 200.
		/// </summary>
		private void AlbumImageUserControl_OnLoaded(object sender, RoutedEventArgs e) {
			img.Width = StyleHelper.ThumbnailWidth;
			img.Height = StyleHelper.ThumbnailWidth;
		}
	}
}
