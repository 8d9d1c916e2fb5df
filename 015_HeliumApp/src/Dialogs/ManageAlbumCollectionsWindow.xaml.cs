/*
 * Lists the library's album collections and lets the user create, rename or delete them. New
 * collections go through the album view business, while renames and deletes go through the album
 * data access. Every change ends in ReloadAsync, which repopulates the collections, rebinds the
 * list and publishes AlbumCollectionsChangedEvent, so the order is always change first, then
 * reload.
 */
using System.Threading.Tasks;
using System.Windows;
using Helium.App.Dal.Interfaces;
using Helium.App.Helpers;
using Helium.App.Infrastructure.Bootstrapper;
using Helium.App.Infrastructure.Events;
using Helium.App.Models.Types;
using Helium.App.UserControls;

namespace Helium.App.Dialogs;

/// <summary>
/// Manage album collections (toolbar, album menus, MainVm.ManageCollectionsCommand): the library's album collections,
/// new (the album view's create), renamed and deleted ones (the album repository's rename and delete). After each
/// change the collections are read again and the views told (AlbumCollectionsChangedEvent).
/// </summary>
public partial class ManageAlbumCollectionsWindow : ImBaseWindow
{
    public ManageAlbumCollectionsWindow()
    {
        InitializeComponent();
        Owner = Application.Current.MainWindow;
        Header = TranslationHelper.GetString("ManageAlbumCollectionsWindow");
        NewButton.Content = TranslationHelper.GetString("NewCollection");
        RenameButton.Content = TranslationHelper.GetString("Rename");
        DeleteButton.Content = TranslationHelper.GetString("Delete");
        CloseButton.Content = TranslationHelper.GetString("Close");
        CollectionsListBox.ItemsSource = ServiceLocator.Instance.AlbumViewBusiness.AlbumCollectionItems;
    }

    /// <summary>Album collections are a Premium part (the album menus offer them only there): others get the upgrade window.</summary>
    public static void ManageCollections()
    {
        // Both checks must return true; if either one is false, the window is not shown.
        if (!GeneralAppHelpers.UnlockPartymode() || !GeneralAppHelpers.ShowUpgradeVersionDialog)
            return;

        new ManageAlbumCollectionsWindow().ShowDialog();
    }

    /// <summary>
    /// The data access is resolved from the locator on each use rather than stored.
    /// </summary>
    private static IAlbumViewDal AlbumViewDal => ServiceLocator.Instance.Resolve<IAlbumViewDal>();

    /// <summary>
    /// This is null when nothing is selected or when the selected item is not an
    /// AlbumCollectionItem.
    /// </summary>
    private AlbumCollectionItem SelectedCollection => CollectionsListBox.SelectedItem as AlbumCollectionItem;

    private async Task ReloadAsync()
    {
        await ServiceLocator.Instance.AlbumViewBusiness.PopulateAlbumCollectionsAsync();
        // The list is rebound after repopulating, so it shows whatever AlbumCollectionItems holds
        // now.
        CollectionsListBox.ItemsSource = ServiceLocator.Instance.AlbumViewBusiness.AlbumCollectionItems;
        ServiceLocator.Instance.EventAggregator.Publish(new AlbumCollectionsChangedEvent());
    }

    private async void NewButton_OnClick(object sender, RoutedEventArgs e)
    {
        // An empty or whitespace-only name cancels; otherwise the name is trimmed before it is
        // saved.
        var name = ScriptInputDialog.InputDialog(TranslationHelper.GetString("CollectionName"));
        if (string.IsNullOrWhiteSpace(name))
            return;

        await ServiceLocator.Instance.AlbumViewBusiness.CreateNewAlbumCollectionAsync(name.Trim());
        await ReloadAsync();
    }

    private async void RenameButton_OnClick(object sender, RoutedEventArgs e)
    {
        var collection = SelectedCollection;
        if (collection == null)
            return;

        var name = ScriptInputDialog.InputDialog(TranslationHelper.GetString("CollectionName"), collection.DisplayName);
        // A name that is unchanged after trimming is skipped; for example, " Jazz " for a
        // collection named "Jazz" does nothing.
        if (string.IsNullOrWhiteSpace(name) || name.Trim() == collection.DisplayName)
            return;

        await AlbumViewDal.RenameAlbumCollectionAsync(collection.Id, name.Trim());
        await ReloadAsync();
    }

    private async void DeleteButton_OnClick(object sender, RoutedEventArgs e)
    {
        var collection = SelectedCollection;
        if (collection == null)
            return;

        // Only OK goes on to the delete; Cancel or closing the message leaves the collection as it
        // is.
        if (MessageBoxWindow.ShowMessageQuery(TranslationHelper.GetString("DeleteTheSelectedCollection"), collection.DisplayName,
                MessageBoxButton.OKCancel) != MessageBoxResult.OK)
            return;

        await AlbumViewDal.DeleteAlbumCollectionAsync(collection.Id);
        await ReloadAsync();
    }

    private void CloseButton_OnClick(object sender, RoutedEventArgs e)
    {
        Close();
    }
}
