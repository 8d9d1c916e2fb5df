/*
 * Shows a label or artist picture with a hover overlay and a "more" button that opens a context
 * menu. Menus are filled on opening by MenuBuilder, with label or artist items chosen by
 * LabelMode. A click on an item looks up the label for ArtistId, then either runs the matching
 * bound RelayCommand with ArtistId or browses to the found label. The closing handler unhooks and
 * clears the items so each opening builds a fresh menu. Files dropped on the root grid are passed
 * with ArtistId to the drop command.
 */
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using Helium.App.Helpers;
using Helium.App.Infrastructure.Bootstrapper;
using Helium.App.Infrastructure.Commands;
using Helium.App.Models;
using Telerik.Windows;
using Telerik.Windows.Controls;

namespace Helium.App.UserControls;

/// <summary>
/// Interaction logic for LabelImageUserControl.xaml
/// </summary>
public partial class LabelImageUserControl : UserControl
{
    /// <summary>
    /// Artist's id
    /// </summary>
    public static readonly DependencyProperty ArtistIdProperty =
        DependencyProperty.Register("ArtistId", typeof(int), typeof(LabelImageUserControl), new FrameworkPropertyMetadata());

    /// <summary>
    /// Change picture command
    /// </summary>
    public static readonly DependencyProperty ChangePictureCommandProperty =
        DependencyProperty.Register("ChangePictureCommand", typeof(RelayCommand), typeof(LabelImageUserControl), new FrameworkPropertyMetadata());

    /// <summary>
    /// Edit artist command
    /// </summary>
    public static readonly DependencyProperty EditArtistCommandProperty =
        DependencyProperty.Register("EditArtistCommand", typeof(RelayCommand), typeof(LabelImageUserControl), new FrameworkPropertyMetadata());

    /// <summary>
    /// View Original Size
    /// </summary>
    public static readonly DependencyProperty ViewOriginalCommandProperty =
        DependencyProperty.Register("ViewOriginalCommand", typeof(RelayCommand), typeof(LabelImageUserControl), new FrameworkPropertyMetadata());

    /// <summary>
    /// Download artist picture command
    /// </summary>
    public static readonly DependencyProperty DownloadArtistPictureCommandProperty =
        DependencyProperty.Register("DownloadArtistPictureCommand", typeof(RelayCommand), typeof(LabelImageUserControl), new FrameworkPropertyMetadata());

    /// <summary>
    /// Drop artist picture command
    /// </summary>
    public static readonly DependencyProperty DropArtistPictureCommandProperty =
        DependencyProperty.Register("DropArtistPictureCommand", typeof(RelayCommand), typeof(LabelImageUserControl), new FrameworkPropertyMetadata());

    /// <summary>
    /// Clear artist picture command
    /// </summary>
    public static readonly DependencyProperty ClearArtistPictureCommandProperty =
        DependencyProperty.Register("ClearArtistPictureCommand", typeof(RelayCommand), typeof(LabelImageUserControl), new FrameworkPropertyMetadata());

    /// <summary>
    /// Rename command
    /// </summary>
    public static readonly DependencyProperty RenameCommandProperty =
        DependencyProperty.Register("RenameCommand", typeof(RelayCommand), typeof(LabelImageUserControl), new FrameworkPropertyMetadata());
    /// <summary>
    /// Holds the menu created by EnableContextMenu; each call replaces it with a new, empty menu
    /// attached to RootGrid.
    /// </summary>
    private RadContextMenu? _ctxMenu;

    /// <summary>
    /// Indicates if label (rather than artist) mode is switched on
    /// </summary>
    public static readonly DependencyProperty LabelModeProperty =
        DependencyProperty.Register("LabelMode", typeof(bool), typeof(LabelImageUserControl), new FrameworkPropertyMetadata());

    /// <summary>
    /// Key passed to every command and to the label lookup in RadMenuItem_OnClick; it is 0 until
    /// set by binding.
    /// </summary>
    public int ArtistId
    {
        get => (int)GetValue(ArtistIdProperty);
        set => SetValue(ArtistIdProperty, value);
    }

    /// <summary>
    /// Each command property is filled by binding; when it is left null, the matching menu choice
    /// does nothing because calls use ?.Execute.
    /// </summary>
    public RelayCommand? ChangePictureCommand
    {
        get => (RelayCommand)GetValue(ChangePictureCommandProperty);
        set => SetValue(ChangePictureCommandProperty, value);
    }

    public RelayCommand? EditArtistCommand
    {
        get => (RelayCommand)GetValue(EditArtistCommandProperty);
        set => SetValue(EditArtistCommandProperty, value);
    }

    public RelayCommand? ViewOriginalCommand
    {
        get => (RelayCommand)GetValue(ViewOriginalCommandProperty);
        set => SetValue(ViewOriginalCommandProperty, value);
    }

    public RelayCommand? DownloadArtistPictureCommand
    {
        get => (RelayCommand)GetValue(DownloadArtistPictureCommandProperty);
        set => SetValue(DownloadArtistPictureCommandProperty, value);
    }

    public RelayCommand? DropArtistPictureCommand
    {
        get => (RelayCommand)GetValue(DropArtistPictureCommandProperty);
        set => SetValue(DropArtistPictureCommandProperty, value);
    }

    public RelayCommand? ClearArtistPictureCommand
    {
        get => (RelayCommand)GetValue(ClearArtistPictureCommandProperty);
        set => SetValue(ClearArtistPictureCommandProperty, value);
    }

    public RelayCommand? RenameCommand
    {
        get => (RelayCommand)GetValue(RenameCommandProperty);
        set => SetValue(RenameCommandProperty, value);
    }

    public bool LabelMode
    {
        get => (bool)GetValue(LabelModeProperty);
        set => SetValue(LabelModeProperty, value);
    }

    /// <summary>
    /// Backing source
    /// </summary>
    public static readonly DependencyProperty SourceProperty =
        DependencyProperty.Register("Source", typeof(ImageSource), typeof(LabelImageUserControl), new FrameworkPropertyMetadata());

    /// <summary>
    /// Image source (bound directly)
    /// </summary>
    public ImageSource? Source
    {
        // The cast allows null, which is the default because the registration gives no default
        // value.
        get => (ImageSource)GetValue(SourceProperty);
        set => SetValue(SourceProperty, value);
    }

    public LabelImageUserControl()
    {
        InitializeComponent();
        // Showing the overlay when the button's menu starts opening keeps the overlay up while the
        // menu covers the image and the mouse leaves it.
        var menu = RadContextMenu.GetContextMenu(MoreButton);
        menu.Opening += (_, _) =>
        {
            OverlayBorder.Visibility = Visibility.Visible;
        };
    }

    private void Img_MouseEnter(object sender, MouseEventArgs e)
    {
        // This global setting stops hovering from showing the overlay; OverlayBorder_OnMouseLeave
        // does not check it and still hides the overlay.
        if (HeliumGlobal.Instance.HideThumbnailOverlayControls)
        {
            return;
        }
        if (OverlayBorder.Visibility != Visibility.Visible)
        {
            OverlayBorder.Visibility = Visibility.Visible;
        }
    }

    private void Img_MouseLeave(object sender, MouseEventArgs e)
    {
        if (HeliumGlobal.Instance.HideThumbnailOverlayControls)
        {
            return;
        }
        var uiElement = Mouse.DirectlyOver as UIElement;
        // The overlay sits over the image, so moving onto OverlayBorder or MoreImage raises
        // MouseLeave on the image; those two targets keep the overlay shown instead of making it
        // flicker.
        if (uiElement != OverlayBorder && uiElement != MoreImage)
        {
            if (OverlayBorder.Visibility != Visibility.Collapsed)
            {
                OverlayBorder.Visibility = Visibility.Collapsed;
            }
        }
    }

    private void OverlayBorder_OnMouseLeave(object sender, MouseEventArgs e)
    {
        var uiElement = Mouse.DirectlyOver as UIElement;
        // The reverse case: leaving the overlay back onto the image keeps it shown, and leaving to
        // anywhere else hides it.
        if (uiElement != img)
        {
            if (OverlayBorder.Visibility != Visibility.Collapsed)
            {
                OverlayBorder.Visibility = Visibility.Collapsed;
            }
        }
    }

    private void MoreButton_OnClick(object sender, RoutedEventArgs e)
    {
        var ctxMenu = RadContextMenu.GetContextMenu(MoreButton);
        // After the menu closes, the overlay stays only if the pointer is over the image or the
        // more button, as in the mouse-leave handlers.
        ctxMenu.Closed += (_, _) =>
        {
            var uiElement = Mouse.DirectlyOver as UIElement;
            if (uiElement != img && uiElement != MoreButton)
            {
                if (OverlayBorder.Visibility != Visibility.Collapsed)
                {
                    OverlayBorder.Visibility = Visibility.Collapsed;
                }
            }
        };
        ctxMenu.PlacementTarget = MoreButton;
        // The menu opens to the left of the button.
        ctxMenu.Placement = System.Windows.Controls.Primitives.PlacementMode.Left;
        ctxMenu.IsOpen = true;
        // Setting this after opening keeps the overlay shown even when the click came while the
        // overlay was collapsed.
        OverlayBorder.Visibility = Visibility.Visible;
    }

    private async void RadMenuItem_OnClick(object sender, RadRoutedEventArgs e)
    {
        var menuItem = (RadMenuItem)sender;
        // Each menu item's Tag must hold a MenuBuilder.Eum code (a boxed int), or this cast throws.
        var label = (MenuBuilder.Eum)(int)menuItem.Tag;
        // The label is fetched before the switch. When no label matches ArtistId, the method
        // returns and none of the commands or browse actions run, not even the ones that only need
        // the id.
        var foundArtist = await ServiceLocator.Instance.LabelViewBusiness.GetSpecificLabel(ArtistId);
        if (foundArtist == null)
        {
            return;
        }
        switch (label)
        {
            case MenuBuilder.Eum.ArtistChangePicture:
                // The command cases pass only ArtistId, not the found label, so the command must
                // look up the item again itself.
                ChangePictureCommand?.Execute(ArtistId);
                break;
            case MenuBuilder.Eum.ArtistViewOriginal:
                ViewOriginalCommand?.Execute(ArtistId);
                break;
            case MenuBuilder.Eum.ArtistEdit:
                EditArtistCommand?.Execute(ArtistId);
                break;
            case MenuBuilder.Eum.ArtistDownloadImage:
                DownloadArtistPictureCommand?.Execute(ArtistId);
                break;
            case MenuBuilder.Eum.ArtistDeleteImage:
                ClearArtistPictureCommand?.Execute(ArtistId);
                break;
            case MenuBuilder.Eum.EditRename:
                RenameCommand?.Execute(ArtistId);
                break;
            case MenuBuilder.Eum.BrowseMusicExplorer:
                // Only the two browse cases use the fetched label object, and both are awaited.
                // Codes with no case fall through and nothing happens.
                await GeneralAppHelpers.BrowseLabelInMusicExplorer(foundArtist);
                break;
            case MenuBuilder.Eum.BrowseArtistView:
                await GeneralAppHelpers.BrowseLabelInLabelView(foundArtist);
                break;
        }
    }

    private bool ContextMenuEnabled { get; set; }

    /// <summary>
    /// Until this is called, RootGrid has no menu of its own, and ContextMenuEnabled stays false.
    /// </summary>
    public void EnableContextMenu()
    {
        _ctxMenu = new RadContextMenu();
        _ctxMenu.Opening += MainRadContextMenu_OnOpening;
        RadContextMenu.SetContextMenu(RootGrid, _ctxMenu);
        ContextMenuEnabled = true;
    }

    private void MainRadContextMenu_OnOpening(object sender, RadRoutedEventArgs e)
    {
        // This guard stops the menu from being built when ContextMenuEnabled is false, although in
        // practice only EnableContextMenu attaches this handler, and it sets the flag.
        if (!ContextMenuEnabled)
        {
            return;
        }
        var ctxMenu = sender as RadContextMenu;
        if (LabelMode)
        {
            // Items are rebuilt on every opening, so a LabelMode change takes effect the next time
            // the menu opens. RadMenuItem_OnClick is passed in as the click handler for each item.
            MenuBuilder.BuildLabelsMenu(ctxMenu, RadMenuItem_OnClick);
        }
        else
        {
            // Builds the artist items. The two true flags are passed as they are and are read only
            // by MenuBuilder.
            MenuBuilder.BuildArtistsMenu(ctxMenu, RadMenuItem_OnClick, true, true);
        }
    }

    private void RadContextMenu_OnOpening(object sender, RadRoutedEventArgs e)
    {
        // A sender that is not a RadContextMenu gives null here, and that null goes on to
        // MenuBuilder.
        var ctxMenu = sender as RadContextMenu;
        if (LabelMode)
        {
            MenuBuilder.BuildLabelsMenu(ctxMenu, RadMenuItem_OnClick);
        }
        else
        {
            MenuBuilder.BuildArtistsMenu(ctxMenu, RadMenuItem_OnClick, true, true);
        }
    }

    private async void RootGrid_OnDrop(object sender, DragEventArgs e)
    {
        // Reading and checking the dropped data is left to ProcessDropAsync, which gets the drop
        // command and ArtistId to act on.
        await GeneralAppHelpers.ProcessDropAsync(e.Data, DropArtistPictureCommand, ArtistId);
    }

    private void RadContextMenu_OnClosed(object sender, RoutedEventArgs e)
    {
        var ctx = sender as RadContextMenu;
        // A sender that is not a RadContextMenu is ignored.
        if (ctx == null) return;

        // if your menuItems have Tag with enums etc. reset here
        foreach (var item in ctx.Items)
        {
            if (item is RadMenuItem mm)
            {
                // Removing the Click handler and clearing Tag and the command fields breaks the
                // links from the old items to this control before they are dropped.
                mm.Click -= RadMenuItem_OnClick;
                mm.Tag = null;
                mm.Command = null;
                mm.CommandParameter = null;
            }
        }

        // Emptying the menu means the next Opening handler builds on an empty menu, so items are
        // not doubled.
        ctx.Items.Clear();
    }
}
