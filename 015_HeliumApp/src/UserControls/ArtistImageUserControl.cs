/*
 * Shows an artist's picture with a hover overlay of quick-action buttons and Telerik context
 * menus, and forwards every action to a RelayCommand dependency property or a GeneralAppHelpers
 * call, using the current ArtistId as the argument. Setting ArtistId looks the artist up in the
 * ArtistViewBusiness cache, stores it in ActiveArtist and builds a tooltip, unless LabelMode is
 * on. The image, overlay and menu handlers share the OverlayBorder visibility and hide it only
 * when the pointer has left every related element. Menus are filled when they open by MenuBuilder,
 * with the label or artist variant chosen by LabelMode, and their item clicks come back through
 * RadMenuItem_OnClick keyed on the item's Tag. The constructor runs InitializeComponent before the
 * nested bindings helper, because that helper reads named XAML elements.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Input;
using Helium.App.Helpers;
using Helium.App.Infrastructure.Bootstrapper;
using Helium.App.Infrastructure.Commands;
using Helium.App.Models;
using Helium.App.Models.Types;
using Telerik.Windows;
using Telerik.Windows.Controls;

namespace Helium.App.UserControls;

/// <summary>
/// Interaction logic for ArtistImageUserControl.xaml
/// </summary>
public partial class ArtistImageUserControl : UserControl
{
    /// <summary>
    /// Menu created by EnableContextMenu and attached to RootGrid. It is null until that method
    /// runs.
    /// </summary>
    private RadContextMenu _ctxMenu;

    /// <summary>
    /// Makes InitializeAfterConstructor a one-time step per instance.
    /// </summary>
    private bool _generatedCodeInitialized;

    /// <summary>
    /// Each change runs ArtistIdPropertyChanged, which refreshes ActiveArtist and the tooltip. The
    /// value is also the argument for every command and helper call this control makes.
    /// </summary>
    public static readonly DependencyProperty ArtistIdProperty = DependencyProperty.Register(nameof(ArtistId),
        typeof(int), typeof(ArtistImageUserControl), new FrameworkPropertyMetadata(ArtistIdPropertyChanged));

    /// <summary>
    /// Runs from FuncButton1 and from the change-picture menu item. A null command is tolerated,
    /// because every call uses ?.Execute.
    /// </summary>
    public static readonly DependencyProperty ChangePictureCommandProperty = DependencyProperty.Register("ChangePictureCommand",
        typeof(RelayCommand), typeof(ArtistImageUserControl),
        new FrameworkPropertyMetadata());
    public int ArtistId
    {
        get => (int)GetValue(ArtistIdProperty);
        set => SetValue(ArtistIdProperty, value);
    }

    public RelayCommand ChangePictureCommand
    {
        get => (RelayCommand)GetValue(ChangePictureCommandProperty);
        set => SetValue(ChangePictureCommandProperty, value);
    }

    /// <summary>
    /// Image path, default null. AffectsRender re-renders the control on change, and the false
    /// argument leaves animation allowed. Two-way bindings update their source on each change. The
    /// validate and coerce callbacks accept every value and return it unchanged.
    /// </summary>
    public static readonly DependencyProperty SourceProperty =
           DependencyProperty.Register(nameof(Source),
                                       typeof(string),
                                       typeof(ArtistImageUserControl),
                                       new FrameworkPropertyMetadata(null,
                                       FrameworkPropertyMetadataOptions.AffectsRender | FrameworkPropertyMetadataOptions.Journal,
                                       SourceProperty_PropertyChanged,
                                       SourceProperty_CoerceValue, false, System.Windows.Data.UpdateSourceTrigger.PropertyChanged),
                                       SourceProperty_Validate);

    public static readonly DependencyProperty EditArtistCommandProperty = DependencyProperty.Register("EditArtistCommand",
        typeof(RelayCommand), typeof(ArtistImageUserControl),
        new FrameworkPropertyMetadata());

    public static readonly DependencyProperty ViewOriginalCommandProperty = DependencyProperty.Register("ViewOriginalCommand",
        typeof(RelayCommand), typeof(ArtistImageUserControl),
        new FrameworkPropertyMetadata());


    public static readonly DependencyProperty DownloadArtistPictureCommandProperty = DependencyProperty.Register("DownloadArtistPictureCommand",
        typeof(RelayCommand), typeof(ArtistImageUserControl),
        new FrameworkPropertyMetadata());

    /// <summary>
    /// This command is not executed here. RootGrid_OnDrop hands it to
    /// GeneralAppHelpers.ProcessDropAsync together with the drop data.
    /// </summary>
    public static readonly DependencyProperty DropArtistPictureCommandProperty = DependencyProperty.Register("DropArtistPictureCommand",
        typeof(RelayCommand), typeof(ArtistImageUserControl),
        new FrameworkPropertyMetadata());

    public static readonly DependencyProperty ClearArtistPictureCommandProperty = DependencyProperty.Register("ClearArtistPictureCommand",
        typeof(RelayCommand), typeof(ArtistImageUserControl),
        new FrameworkPropertyMetadata());

    public static readonly DependencyProperty RenameCommandProperty = DependencyProperty.Register("RenameCommand",
        typeof(RelayCommand), typeof(ArtistImageUserControl),
        new FrameworkPropertyMetadata());

    /// <summary>
    /// When true, ArtistId changes leave ActiveArtist and the tooltip untouched, and both opening
    /// handlers build the labels menu instead of the artist menu.
    /// </summary>
    public static readonly DependencyProperty LabelModeProperty = DependencyProperty.Register("LabelMode",
        typeof(bool), typeof(ArtistImageUserControl),
        new FrameworkPropertyMetadata());

    public RelayCommand EditArtistCommand
    {
        get => (RelayCommand)GetValue(EditArtistCommandProperty);
        set => SetValue(EditArtistCommandProperty, value);
    }

    public RelayCommand ViewOriginalCommand
    {
        get => (RelayCommand)GetValue(ViewOriginalCommandProperty);
        set => SetValue(ViewOriginalCommandProperty, value);
    }

    public RelayCommand DownloadArtistPictureCommand
    {
        get => (RelayCommand)GetValue(DownloadArtistPictureCommandProperty);
        set => SetValue(DownloadArtistPictureCommandProperty, value);
    }

    public RelayCommand DropArtistPictureCommand
    {
        get => (RelayCommand)GetValue(DropArtistPictureCommandProperty);
        set => SetValue(DropArtistPictureCommandProperty, value);
    }

    public RelayCommand ClearArtistPictureCommand
    {
        get => (RelayCommand)GetValue(ClearArtistPictureCommandProperty);
        set => SetValue(ClearArtistPictureCommandProperty, value);
    }

    public RelayCommand RenameCommand
    {
        get => (RelayCommand)GetValue(RenameCommandProperty);
        set => SetValue(RenameCommandProperty, value);
    }

    public bool LabelMode
    {
        get => (bool)GetValue(LabelModeProperty);
        set => SetValue(LabelModeProperty, value);
    }

    public string Source
    {
        get { return (string)GetValue(SourceProperty); }
        set { SetValue(SourceProperty, value); }
    }

    private static void SourceProperty_PropertyChanged(DependencyObject dobj, DependencyPropertyChangedEventArgs e)
    {

    }


    private static bool SourceProperty_Validate(object value)
    {
        return true;
    }


    private static object SourceProperty_CoerceValue(DependencyObject dobj, object value)
    {
        return value;
    }

    /// <summary>
    /// Written only by ArtistIdPropertyChanged. While LabelMode is true it keeps whatever artist it
    /// held before.
    /// </summary>
    public HeliumArtist? ActiveArtist { get; set; }

    /// <summary>
    /// The cache lookup runs on every change, even in label mode, before the LabelMode check
    /// discards its result. e.NewValue always unboxes to int, since the property is registered as
    /// int.
    /// </summary>
    private static void ArtistIdPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
    {
        var artist = ServiceLocator.Instance.ArtistViewBusiness.GetArtistByIdFromCache((int)e.NewValue);
        var src = (ArtistImageUserControl)d;
        if (src.LabelMode)
        {
            return;
        }
        src.ActiveArtist = artist;
        src.AssignToolTip();
    }

    /// <summary>
    /// Does nothing when thumbnails are globally disabled. If BuildArtistTooltip returns null, the
    /// previously assigned tooltip stays on OverlayBorder.
    /// </summary>
    private void AssignToolTip()
    {
        if (HeliumGlobal.Instance.DisableThumbnails)
        {
            return;
        }

        var grid = TooltipHelpers.BuildArtistTooltip(ActiveArtist);
        if (grid != null)
        {
            ToolTipService.SetPlacement(OverlayBorder, System.Windows.Controls.Primitives.PlacementMode.Right);
            ToolTipService.SetToolTip(OverlayBorder, grid);
        }
    }

    public ArtistImageUserControl()
    {
        InitializeComponent();
        // Keeps the overlay shown whenever MoreButton's menu opens, so the buttons stay visible
        // beside the menu.
        RadContextMenu.GetContextMenu(MoreButton).Opening += (_, _) => { OverlayBorder.Visibility = Visibility.Visible; };
        // Must follow InitializeComponent, because the bindings helper sets
        // OverlayBorder.Background.
        InitializeAfterConstructor();
    }

    /// <summary>
    /// The global HideThumbnailOverlayControls setting turns off the hover overlay entirely.
    /// </summary>
    private void Img_MouseEnter(object sender, MouseEventArgs e)
    {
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

        // Moving from the image onto the overlay or one of its images counts as staying inside. If
        // the element under the pointer is not a UIElement, hit is null, it is not in the set, and
        // the overlay hides.
        var hit = Mouse.DirectlyOver as UIElement;
        if (!new HashSet<UIElement>()
            { OverlayBorder, MoreImage, Func1Image, Func2Image, Func3Image }.Contains(hit))
        {
            if (OverlayBorder.Visibility != Visibility.Hidden)
            {
                OverlayBorder.Visibility = Visibility.Hidden;
            }
        }
    }

    /// <summary>
    /// This mirrors Img_MouseLeave: the overlay hides unless the pointer went back onto img, so it
    /// stays up while the pointer moves between the image and the overlay.
    /// </summary>
    private void OverlayBorder_OnMouseLeave(object sender, MouseEventArgs e)
    {
        var hit = Mouse.DirectlyOver as UIElement;
        if (!ReferenceEquals(hit, img))
        {
            if (OverlayBorder.Visibility != Visibility.Hidden)
            {
                OverlayBorder.Visibility = Visibility.Hidden;
            }
        }
    }

    /// <summary>
    /// Opens MoreButton's menu to the left of the button. When the menu closes, the overlay hides
    /// unless the pointer is over the image or one of the buttons. This set lists the buttons
    /// themselves, not the inner images used in Img_MouseLeave.
    /// </summary>
    private void MoreButton_OnClick(object sender, RoutedEventArgs e)
    {
        var ctx = RadContextMenu.GetContextMenu(MoreButton);
        ctx.Closed += (_, _) =>
        {
            var hit = Mouse.DirectlyOver as UIElement;
            if (!new HashSet<UIElement>()
                { img, MoreButton, FuncButton1, FuncButton2, FuncButton3}.Contains(hit))
            {
                if (OverlayBorder.Visibility != Visibility.Hidden)
                {
                    OverlayBorder.Visibility = Visibility.Hidden;
                }
            }
        };
        ctx.PlacementTarget = MoreButton;
        ctx.Placement = System.Windows.Controls.Primitives.PlacementMode.Left;
        ctx.IsOpen = true;
        // Set after opening, so the overlay is visible while the menu is up even if the pointer
        // left the image.
        OverlayBorder.Visibility = Visibility.Visible;
    }

    /// <summary>
    /// Handles clicks from items built by MenuBuilder. The artist is read from the cache up front,
    /// but only the three Browse cases use it. A Tag that matches no case does nothing, and an
    /// unset command is skipped silently.
    /// </summary>
    private async void RadMenuItem_OnClick(object sender, RadRoutedEventArgs e)
    {
        var item = sender as RadMenuItem;
        if (item == null)
        {
            return;
        }

        var tag = item.Tag;
        var selectedArtist = ServiceLocator.Instance.ArtistViewBusiness.GetArtistByIdFromCache(ArtistId);

        // Tag must be a boxed int from MenuBuilder.Eum; any other Tag makes this unboxing
        // throw.
        switch ((int)tag)
        {
            case (int)MenuBuilder.Eum.ArtistChangePicture:
                ChangePictureCommand?.Execute(ArtistId);
                break;
            case (int)MenuBuilder.Eum.ArtistViewOriginal:
                ViewOriginalCommand?.Execute(ArtistId);
                break;
            case (int)MenuBuilder.Eum.ArtistEdit:
                EditArtistCommand?.Execute(ArtistId);
                break;
            case (int)MenuBuilder.Eum.ArtistDownloadImage:
                DownloadArtistPictureCommand?.Execute(ArtistId);
                break;
            case (int)MenuBuilder.Eum.ArtistDeleteImage:
                ClearArtistPictureCommand?.Execute(ArtistId);
                break;
            case (int)MenuBuilder.Eum.EditRename:
                RenameCommand?.Execute(ArtistId);
                break;
            // Paste runs straight through the helper rather than through a bound command.
            case (int)MenuBuilder.Eum.PasteImage:
                GeneralAppHelpers.PerformPasteArtistImage(ArtistId);
                break;

            case (int)MenuBuilder.Eum.BrowseMusicExplorer:
                await GeneralAppHelpers.BrowseArtistInMusicExplorer(selectedArtist);
                break;
            case (int)MenuBuilder.Eum.BrowseArtistView:
                await GeneralAppHelpers.BrowseArtistInArtistView(selectedArtist);
                break;
            case (int)MenuBuilder.Eum.BrowseSearch:
                await GeneralAppHelpers.BrowseArtistInSearch(selectedArtist);
                break;
        }
    }

    /// <summary>
    /// False until EnableContextMenu runs. MainRadContextMenu_OnOpening builds nothing while it is
    /// false.
    /// </summary>
    private bool ContextMenuEnabled { get; set; }

    /// <summary>
    /// Each call replaces RootGrid's menu with a new, empty one. Its items are built on every
    /// Opening.
    /// </summary>
    public void EnableContextMenu()
    {
        _ctxMenu = new RadContextMenu();
        _ctxMenu.Opening += MainRadContextMenu_OnOpening;
        RadContextMenu.SetContextMenu(RootGrid, _ctxMenu);

        ContextMenuEnabled = true;
    }

    /// <summary>
    /// Same menu building as RadContextMenu_OnOpening, gated by ContextMenuEnabled.
    /// </summary>
    private void MainRadContextMenu_OnOpening(object sender, RadRoutedEventArgs e)
    {
        if (!ContextMenuEnabled)
        {
            return;
        }

        var menu = sender as RadContextMenu;
        if (LabelMode)
        {
            MenuBuilder.BuildLabelsMenu(menu, RadMenuItem_OnClick);
            return;
        }
        MenuBuilder.BuildArtistsMenu(menu, RadMenuItem_OnClick, true, true);
    }

    /// <summary>
    /// Rebuilds the menu on every opening, with no ContextMenuEnabled check.
    /// </summary>
    private void RadContextMenu_OnOpening(object sender, RadRoutedEventArgs e)
    {
        var menu = sender as RadContextMenu;
        if (LabelMode)
        {
            MenuBuilder.BuildLabelsMenu(menu, RadMenuItem_OnClick);
            return;
        }
        MenuBuilder.BuildArtistsMenu(menu, RadMenuItem_OnClick, true, true);
    }

    /// <summary>
    /// async void event handler: the drop data, the drop command and ArtistId go to
    /// ProcessDropAsync, which decides what to do with them.
    /// </summary>
    private async void RootGrid_OnDrop(object sender, DragEventArgs e)
    {
        await GeneralAppHelpers.ProcessDropAsync(e.Data, DropArtistPictureCommand, ArtistId);
    }

    /// <summary>
    /// Detaches RadMenuItem_OnClick from every RadMenuItem in the closed menu. Entries of other
    /// types are skipped.
    /// </summary>
    private void RadContextMenu_OnClosed(object sender, RoutedEventArgs e)
    {
        var menu = sender as RadContextMenu;
        foreach (var entry in menu.Items)
        {
            if (entry is RadMenuItem menuItem)
            {
                menuItem.Click -= RadMenuItem_OnClick;
            }
        }
    }

    /// <summary>
    /// If Source is bound, the binding re-reads its source value and filename is ignored. Otherwise
    /// Source is first set to null and then to filename, so a change is raised even for the same
    /// path: Refresh("a.jpg") when Source is already "a.jpg" gives the sequence "a.jpg" → null →
    /// "a.jpg". Dispatcher.Invoke is synchronous, at Render priority.
    /// </summary>
    public void Refresh(string? filename)
    {
        var ex = BindingOperations.GetBindingExpression(this, SourceProperty);
        if (ex != null)
        {
            ex.UpdateTarget();
        }
        else
        {
            Source = null;
            Dispatcher.Invoke(() => Source = filename, System.Windows.Threading.DispatcherPriority.Render);
        }
    }

    /// <summary>
    /// The three function buttons run the same commands as the change-picture, edit and
    /// download-image menu items.
    /// </summary>
    private void FuncButton1_OnClick(object sender, RoutedEventArgs e)
    {
        ChangePictureCommand?.Execute(ArtistId);
    }

    private void FuncButton2_OnClick(object sender, RoutedEventArgs e)
    {
        EditArtistCommand?.Execute(ArtistId);
    }

    private void FuncButton3_OnClick(object sender, RoutedEventArgs e)
    {
        DownloadArtistPictureCommand?.Execute(ArtistId);
    }

    private void OverlayBorder_OnMouseEnter(object sender, MouseEventArgs e)
    {
    }

    /// <summary>
    /// Sets up the bindings helper, which copies the overlay brush onto OverlayBorder.
    /// </summary>
    private void InitializeAfterConstructor()
    {
        if (_generatedCodeInitialized)
            return;
        _generatedCodeInitialized = true;
        Bindings_.Initialize(this); 
    }

    /// <summary>
    /// Holds a back reference to this control. Initialize must run before Update, because Update
    /// dereferences that reference.
    /// </summary>
    private ArtistImageUserControl_Bindings_ Bindings_ = new ArtistImageUserControl_Bindings_();

    private class ArtistImageUserControl_Bindings_
    {
        private ArtistImageUserControl _targetRoot;

        public void Initialize(ArtistImageUserControl dataRoot)
        {
            _targetRoot = dataRoot;
            Update();
        }

        public void Cleanup()
        {
            if (_targetRoot != null)
            {
                _targetRoot = null;
            }
        }

        public void Update()
        {
            // Applies StyleHelper.OverlayBrush once at construction. Calling Update again
            // reapplies the current brush.
            _targetRoot.OverlayBorder.Background = StyleHelper.OverlayBrush;
        }

    }
}
