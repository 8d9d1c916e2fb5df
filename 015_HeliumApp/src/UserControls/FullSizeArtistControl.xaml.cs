/*
 * Shows an artist or label picture with an overlay that appears on hover and a "more" context menu
 * whose items run bound commands, each receiving ArtistId as the parameter. The mouse enter and
 * leave handlers on the image and overlay, the menu's Opening event and the MoreButton click
 * together decide when the overlay is visible. Before the menu shows, its items are adjusted to
 * LabelMode and to which commands are bound. Items dropped on the root grid go to
 * GeneralAppHelpers.ProcessDrop together with DropArtistPictureCommand and ArtistId.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using System.Windows.Media;
using Helium.App.Helpers;
using Telerik.Windows;
using Telerik.Windows.Controls;
using Helium.App.Models;
using Helium.Utils;
using TranslationHelper = Helium.App.Helpers.TranslationHelper;
using Helium.App.Infrastructure.Commands;

namespace Helium.App.UserControls
{
    /// <summary>
    ///     Interaction logic for FullSizeArtistControl.xaml
    /// </summary>
    public partial class FullSizeArtistControl
    {


        /// <summary>
        /// Every property is registered with empty metadata, so unbound values fall back to the
        /// type defaults: a null Source and null commands, ArtistId 0 and LabelMode false.
        /// </summary>
        public static readonly DependencyProperty SourceProperty =
            DependencyProperty.Register("Source", typeof(ImageSource), typeof(FullSizeArtistControl), new FrameworkPropertyMetadata());
        public static readonly DependencyProperty ArtistIdProperty =
            DependencyProperty.Register("ArtistId", typeof(int), typeof(FullSizeArtistControl), new FrameworkPropertyMetadata());
        public static readonly DependencyProperty ChangePictureCommandProperty =
            DependencyProperty.Register("ChangePictureCommand", typeof(RelayCommand), typeof(FullSizeArtistControl), new FrameworkPropertyMetadata());
        public static readonly DependencyProperty EditArtistCommandProperty =
            DependencyProperty.Register("EditArtistCommand", typeof(RelayCommand), typeof(FullSizeArtistControl), new FrameworkPropertyMetadata());
        public static readonly DependencyProperty ViewOriginalCommandProperty =
            DependencyProperty.Register("ViewOriginalCommand", typeof(RelayCommand), typeof(FullSizeArtistControl), new FrameworkPropertyMetadata());
        public static readonly DependencyProperty DownloadArtistPictureCommandProperty =
            DependencyProperty.Register("DownloadArtistPictureCommand", typeof(RelayCommand), typeof(FullSizeArtistControl), new FrameworkPropertyMetadata());
        public static readonly DependencyProperty DropArtistPictureCommandProperty =
            DependencyProperty.Register("DropArtistPictureCommand", typeof(RelayCommand), typeof(FullSizeArtistControl), new FrameworkPropertyMetadata());
        public static readonly DependencyProperty ClearArtistPictureCommandProperty =
            DependencyProperty.Register("ClearArtistPictureCommand", typeof(RelayCommand), typeof(FullSizeArtistControl), new FrameworkPropertyMetadata());
        public static readonly DependencyProperty RenameArtistCommandProperty =
            DependencyProperty.Register("RenameArtistCommand", typeof(RelayCommand), typeof(FullSizeArtistControl), new FrameworkPropertyMetadata());
        public static readonly DependencyProperty LabelModeProperty =
            DependencyProperty.Register("LabelMode", typeof(bool), typeof(FullSizeArtistControl), new FrameworkPropertyMetadata());
        /// <summary>
        /// Passed as the parameter to every command the menu runs; when unbound the commands
        /// receive 0.
        /// </summary>
        public int ArtistId
        {
            get { return (int)GetValue(ArtistIdProperty); }
            set { SetValue(ArtistIdProperty, value); }
        }
        public RelayCommand ChangePictureCommand
        {
            get { return (RelayCommand)GetValue(ChangePictureCommandProperty); }
            set { SetValue(ChangePictureCommandProperty, value); }
        }
        public RelayCommand EditArtistCommand
        {
            get { return (RelayCommand)GetValue(EditArtistCommandProperty); }
            set { SetValue(EditArtistCommandProperty, value); }
        }
        public RelayCommand ViewOriginalCommand
        {
            get { return (RelayCommand)GetValue(ViewOriginalCommandProperty); }
            set { SetValue(ViewOriginalCommandProperty, value); }
        }
        public RelayCommand DownloadArtistPictureCommand
        {
            get { return (RelayCommand)GetValue(DownloadArtistPictureCommandProperty); }
            set { SetValue(DownloadArtistPictureCommandProperty, value); }
        }
        /// <summary>
        /// Not reachable from the menu; only RootGrid_OnDrop uses it.
        /// </summary>
        public RelayCommand DropArtistPictureCommand
        {
            get { return (RelayCommand)GetValue(DropArtistPictureCommandProperty); }
            set { SetValue(DropArtistPictureCommandProperty, value); }
        }
        public RelayCommand ClearArtistPictureCommand
        {
            get { return (RelayCommand)GetValue(ClearArtistPictureCommandProperty); }
            set { SetValue(ClearArtistPictureCommandProperty, value); }
        }
        public RelayCommand RenameArtistCommand
        {
            get { return (RelayCommand)GetValue(RenameArtistCommandProperty); }
            set { SetValue(RenameArtistCommandProperty, value); }
        }
        //Will be rendered as label picture grabber
        public Boolean LabelMode
        {
            get { return (bool)GetValue(LabelModeProperty); }
            set { SetValue(LabelModeProperty, value); }
        }
        public ImageSource Source
        {
            get { return (ImageSource)GetValue(SourceProperty); }
            set { SetValue(SourceProperty, value); }
        }
        public FullSizeArtistControl()
        {
            InitializeComponent();
            // Relies on the XAML attaching a RadContextMenu to MoreButton; the overlay is forced
            // visible while the menu opens so it does not disappear while the pointer is over the
            // menu instead of the image.
            var contextMenu = RadContextMenu.GetContextMenu(MoreButton);
            contextMenu.Opening += (sender, args) =>
            {
                OverlayBorder.Visibility = Visibility.Visible;
            };
        }
        /// <summary>
        /// Also turns a Collapsed overlay visible, unlike the leave handlers, which never change a
        /// Collapsed overlay.
        /// </summary>
        private void img_MouseEnter(object sender, MouseEventArgs e)
        {
            if (OverlayBorder.Visibility != Visibility.Visible)
                OverlayBorder.Visibility = Visibility.Visible;
        }

        private void img_MouseLeave(object sender, MouseEventArgs e)
        {
            // DirectlyOver is the element now under the pointer; moving from the image onto the
            // overlay or the MoreImage icon raises this event but must keep the overlay shown. A
            // null or non-UIElement target fails both comparisons, so the overlay is hidden.
            var directlyOverControl = Mouse.DirectlyOver as UIElement;
            if (directlyOverControl != OverlayBorder && directlyOverControl != MoreImage)
            {
                if (OverlayBorder.Visibility != Visibility.Collapsed)
                {
                    // Hidden rather than Collapsed keeps the overlay's layout space, and the
                    // Collapsed check leaves a deliberately collapsed overlay as it is.
                    OverlayBorder.Visibility = Visibility.Hidden;
                }
            }
        }

        private void OverlayBorder_OnMouseLeave(object sender, MouseEventArgs e)
        {
            var directlyOverControl = Mouse.DirectlyOver as UIElement;
            // Mirrors img_MouseLeave: moving from the overlay back onto the image keeps it
            // visible, while any other target hides it.
            if (!ReferenceEquals(directlyOverControl, img))
            {
                if (OverlayBorder.Visibility != Visibility.Collapsed)
                {
                    OverlayBorder.Visibility = Visibility.Hidden;
                }
            }

        }
        private void MoreButton_OnClick(object sender, RoutedEventArgs e)
        {
            var contextMenu = RadContextMenu.GetContextMenu(MoreButton);
            // A handler is added on every click, so after several clicks several copies run when
            // the menu closes; each one repeats the same check. The overlay stays up if the
            // pointer has closed the menu while over the image, the button or its panel, and is
            // hidden otherwise.
            contextMenu.Closed += (o, args) =>
            {
                var directlyOverControl = Mouse.DirectlyOver as UIElement;
                if (ReferenceEquals(directlyOverControl, img) || ReferenceEquals(directlyOverControl, MoreButton) || ReferenceEquals(directlyOverControl, ButtonPanel)) return;
                if (OverlayBorder.Visibility != Visibility.Collapsed) OverlayBorder.Visibility = Visibility.Hidden;
            };
            contextMenu.PlacementTarget = MoreButton;
            // The menu is placed to the left of MoreButton and opened in code, and the overlay is
            // set visible afterwards so it stays shown while the menu is open.
            contextMenu.Placement = PlacementMode.Left;
            contextMenu.IsOpen = true;
            OverlayBorder.Visibility = Visibility.Visible;
        }

        private void RadMenuItem_OnClick(object sender, RadRoutedEventArgs e)
        {
            // The cast requires each menu item's Tag to be a string; a null Tag or a value with no
            // case matches no case and does nothing. For example, an item tagged "3" runs
            // DownloadArtistPictureCommand with the current ArtistId.
            var radMenuItem = (RadMenuItem)sender;
            var tag = (string)radMenuItem.Tag;
            switch (tag)
            {
                case "0":
                    // Each command is optional; an unbound command makes its item a no-op instead
                    // of throwing.
                    if (ChangePictureCommand != null)
                        ChangePictureCommand.Execute(ArtistId);
                    break;
                case "1":
                    if (ViewOriginalCommand != null)
                        ViewOriginalCommand.Execute(ArtistId);
                    break;
                case "2":
                    if (EditArtistCommand != null)
                        EditArtistCommand.Execute(ArtistId);
                    break;
                case "3":
                    if (DownloadArtistPictureCommand != null)
                        DownloadArtistPictureCommand.Execute(ArtistId);
                    break;
                case "4":
                    if (ClearArtistPictureCommand != null)
                        ClearArtistPictureCommand.Execute(ArtistId);
                    break;
                case "5":
                    if (RenameArtistCommand != null)
                        RenameArtistCommand.Execute(ArtistId);
                    break;
            }
        }

        /// <summary>
        /// Runs before every showing, so the items always match the current LabelMode and command
        /// bindings rather than their state at startup.
        /// </summary>
        private void RadContextMenu_OnOpening(object sender, RadRoutedEventArgs e)
        {
            if (LabelMode)
            {
                // In label mode the edit item is relabelled with a translated string and renaming
                // is hidden along with its separator; the else branch restores both for artists.
                EditArtistMenuItem.Header = TranslationHelper.GetString("EditLabel");
                RenameArtistMenuItem.Visibility = Visibility.Collapsed;
                RenameSeparator.Visibility = Visibility.Collapsed;
            }
            else
            {
                EditArtistMenuItem.Header = TranslationHelper.GetString("EditArtist");
                RenameArtistMenuItem.Visibility = Visibility.Visible;
                RenameSeparator.Visibility = Visibility.Visible;
            }
            // Edit and download items are shown only when their commands are bound; the other
            // items stay visible even when their commands are null and then do nothing when
            // clicked.
            if (EditArtistCommand == null)
                EditArtistMenuItem.Visibility = Visibility.Collapsed;
            else
                EditArtistMenuItem.Visibility = Visibility.Visible;
            if (DownloadArtistPictureCommand == null)
                DownloadPicture.Visibility = Visibility.Collapsed;
            else
                DownloadPicture.Visibility = Visibility.Visible;
        }

        private void FrameworkElement_OnInitialized(object sender, EventArgs e)
        {
            // The cast assumes this handler is attached only to the RadContextMenu; it calls
            // TranslateContextMenu on it once it is initialized.
            var contextMenu = (RadContextMenu)sender;
            contextMenu.TranslateContextMenu();
        }

        private void RootGrid_OnDrop(object sender, DragEventArgs e)
        {
            // The dropped data, the drop command and the artist id are passed through unchanged;
            // what is accepted and whether the command runs is decided inside ProcessDrop.
            GeneralAppHelpers.ProcessDrop(e.Data, DropArtistPictureCommand, ArtistId);
        }
    }
}
