using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using Helium.App.Helpers;
using Helium.App.Infrastructure.Bootstrapper;
using Helium.App.Models;
using Helium.App.Models.Types;
using Helium.App.ViewModels;
using Helium.Models;
using Telerik.Windows;
using Telerik.Windows.Controls;
using Constants = Helium.Dal.Core.Constants;

namespace Helium.App.UserControls;

public partial class GroupedArtistViewUserControl : UserControl
{
    private ArtistViewVm ParentVm { get; set; }
    
    public Action<int>? ArtistSelectedAction { get; set; }
    
    public Action<int>? AlbumSelectedAction { get; set; }
    
    private GroupedArtistViewModel Vm { get; set; }
    
    HeliumArtist? ActiveArtist { get; set; }

    public GroupedArtistViewUserControl()
    {
        InitializeComponent();
        // The tree items' menu is their style's; its handler is joined here, since the compiled XAML joins
        // handlers on an object inside a style to the wrong element.
        ((RadContextMenu)((Style)Resources["ArtistNodeStyle"]).Setters.OfType<Setter>()
            .First(setter => setter.Property == RadContextMenu.ContextMenuProperty).Value).Opened += NodeContextMenu_Opened;
        // A picked node reaches the view model's selection command, which takes the event's arguments.
        ArtistTreeView.SelectionChanged += (_, e) => Vm?.SelectionChangedCommand.Execute(e);

        // Vm is still null here, so the real DataContext is only set once InitComponent runs.
        DataContext = Vm;
    }

    /// <summary>
    /// Must be called before UpdateSource, UpdateGroupingFromSettings or ScrollToLetter, since
    /// those use Vm without a null check.
    /// </summary>
    public void InitComponent(ArtistViewVm vm)
    {
        // Store reference to parent ViewModel
        ParentVm = vm;

        // Create the grouped view model and wire up selection callbacks
        Vm = new GroupedArtistViewModel();

        // The outer actions are read when a selection fires, not when wiring, so handlers assigned
        // after InitComponent still receive selections.
        Vm.ArtistSelectedAction += artistId => { ArtistSelectedAction?.Invoke(artistId); };
        Vm.AlbumSelectedAction += albumId => { AlbumSelectedAction?.Invoke(albumId); };

        // Populate the tree view with artists and albums
        Vm.Populate(vm);

        // Bind the grouped view model to this UserControl
        DataContext = Vm;
    }

    /// <summary>
    /// Reuses the existing Vm, so the selection callbacks wired in InitComponent stay attached.
    /// </summary>
    public void UpdateSource(ArtistViewVm vm)
    {
        // Store reference to parent ViewModel
        ParentVm = vm;
        
        // Update the ViewModel with the new artists list
        Vm.Populate(vm);
    }
    
    private void NodeContextMenu_Opened(object sender, RoutedEventArgs e)
    {
        if (e.Source is null)
        {
            // A menu opened with no source is marked handled so no further handlers act on it.
            e.Handled = true;
            return;
        }

        if (ArtistTreeView.SelectedItem is null)
            return;

        try
        {
            RadContextMenu menu = (RadContextMenu)e.Source;

            GroupedArtistNodeItem? item = ArtistTreeView.SelectedItem as GroupedArtistNodeItem;
            
            // Only artist nodes get menu items; for other nodes the menu is left as it is.
            if (item is not null && item.NodeType == NodeType.Artist)
            {
                // Remembered here because MenuClickHandler runs later and cannot see which node
                // opened the menu.
                this.ActiveArtist = item.Artist;
                
                MenuBuilder.BuildArtistsMenu(menu, MenuClickHandler, true, true);
            }
        }
        catch (Exception ex)
        {
            ServiceLocator.Instance.Log.Warning($"Unable to handle NodeContextMenu_Opened: {ex.Message}");
        }
    }

    /// <summary>
    /// async void because it is an event handler; an exception thrown after an await is not caught
    /// here.
    /// </summary>
    private async void MenuClickHandler(object sender, RadRoutedEventArgs e)
    {
        HeliumArtist? currentArtist = ActiveArtist;
        
        if (currentArtist is null)
            return;

        int currentArtistId = currentArtist.ArtistId;
        // The browse actions take the cached artist object, while the other actions take only the
        // id.
        HeliumArtist? ha2 = ServiceLocator.Instance.ArtistViewBusiness.GetArtistByIdFromCache(currentArtistId);

        RadMenuItem selectedMenuItem = (RadMenuItem)sender;
        // Each menu item's Tag must hold a boxed int, or this cast throws.
        int tag = (int)selectedMenuItem.Tag;

        switch (tag)
        {
            case 0: //change artist picture
                ParentVm.ChangeArtistPictureCommand?.Execute(currentArtistId);
                break;
            case 1: //view original picture
                ParentVm.ViewOriginalCommand?.Execute(currentArtistId);
                break;
            case 2: //edit artist
                ParentVm.EditArtistCommand?.Execute(currentArtistId);
                break;
            case 3: //download artist picture
                ParentVm.DownloadArtistPictureCommand?.Execute(currentArtistId);
                break;
            case 4: //clear artist picture
                ParentVm.ClearArtistPictureCommand?.Execute(currentArtistId);
                break;
            case 5: //rename artist
                ParentVm.RenameArtistCommand?.Execute(currentArtistId);
                break;
            case 6: //paste artist image
                GeneralAppHelpers.PerformPasteArtistImage(currentArtistId);
                break;
            case 7: //browse that artist's songs in Music Explorer
                await GeneralAppHelpers.BrowseArtistInMusicExplorer(ha2);
                break;
            case 8: //browse that artist's info in Artist View
                await GeneralAppHelpers.BrowseArtistInArtistView(ha2);
                break;
            case 9: //browse that artist's info globally
                await GeneralAppHelpers.BrowseArtistInSearch(ha2);
                break;
        }
    }
    
    /// <summary>
    /// Updates the grouping mode from application settings
    /// </summary>
    public void UpdateGroupingFromSettings()
    {
        // The setting stores "descending", so it is negated before being passed on.
        Vm.ChangeGroupMode(HeliumGlobal.Instance.ArtistGroupMode, !HeliumGlobal.Instance.ArtistGroupingDescending);
    }

    public void ScrollToLetter(string letter)
    {
        // Jumps to the first artist node in current list order whose sort key or title starts with
        // the letter, ignoring case; album nodes are never matched.
        var artistNodeItem = HeliumGlobal.Instance.UseSortOrder
            ? Vm.Items.FirstOrDefault(x =>
                x.NodeType == NodeType.Artist &&
                x.Artist?.ArtistSortOrder.StartsWith(letter, StringComparison.InvariantCultureIgnoreCase) == true)
            : Vm.Items.FirstOrDefault(x =>
                x.NodeType == NodeType.Artist && x.Title.StartsWith(letter, StringComparison.InvariantCultureIgnoreCase));

        if (artistNodeItem == null)
            return;

            // Selection is by Title, so if two artists share a title the first match by path wins.
            ArtistTreeView.SelectItemByPath(artistNodeItem.Title);
    }
}
