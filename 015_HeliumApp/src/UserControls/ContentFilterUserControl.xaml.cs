using System;
using System.Collections.ObjectModel;
using System.Windows;
using System.Windows.Controls;
using Helium.App.Helpers;
using Helium.App.Infrastructure.Bootstrapper;
using Helium.App.Infrastructure.Events;
using Helium.App.Models;
using Helium.App.Models.Types;
using Helium.App.ViewModels;
using Telerik.Windows.Controls;

namespace Helium.App.UserControls;

/// <summary>
///     The content filter docked panel with genre, artist and album groups.
///     Each group has a context menu for choosing the metadata field it lists.
///     All group state lives in ContentFilterVm.
/// </summary>
public partial class ContentFilterUserControl : UserControl
{
    public ContentFilterUserControl()
    {
        InitializeComponent();
        // The VM is created once per control and set as the DataContext, so an outer DataContext
        // does not reach this panel.
        DataContext = Vm;
    }

    public ContentFilterVm Vm { get; } = new();

    /// <summary>
    ///     Source tracks. Forwarded to the VM so the filter can be populated.
    ///     対象トラック。フィルターに反映するため VM に転送する。
    /// </summary>
    public ObservableCollection<HeliumTrack> SourceTracks
    {
        get => Vm.SourceTracks;
        // This replaces the VM's collection instead of copying its items.
        set => Vm.SourceTracks = value;
    }

    /// <summary>
    ///     Close button hides the panel and publishes the toggled event.
    ///     Close ボタンはパネルを閉じ、切り替えイベントを発行する。
    /// </summary>
    private void CloseButton_OnClick(object sender, RoutedEventArgs e)
    {
        // The global flag is cleared before the event is published, so subscribers see the panel
        // as hidden.
        HeliumGlobal.Instance.ShowContentFilter = false;
        ServiceLocator.Instance.EventAggregator.Publish(new ContentFilterToggledEvent());
    }

    private void GenreFieldMenu_OnOpening(object sender, Telerik.Windows.RadRoutedEventArgs e)
    {
        PopulateFieldMenu((RadContextMenu)sender, Vm.GenreFieldName, Vm.SetGenreField);
    }

    private void ArtistFieldMenu_OnOpening(object sender, Telerik.Windows.RadRoutedEventArgs e)
    {
        PopulateFieldMenu((RadContextMenu)sender, Vm.ArtistFieldName, Vm.SetArtistField);
    }

    private void AlbumFieldMenu_OnOpening(object sender, Telerik.Windows.RadRoutedEventArgs e)
    {
        PopulateFieldMenu((RadContextMenu)sender, Vm.AlbumFieldName, Vm.SetAlbumField);
    }

    /// <summary>
    ///     Clear and rebuild a radio-style menu of available metadata fields.
    ///     The currently-assigned field is checked; clicking an entry applies it.
    ///     メタデータフィールドのメニューをクリアして再構築する。
    ///     現在割り当てられているフィールドにチェックを付け、クリックで適用する。
    /// </summary>
    private static void PopulateFieldMenu(RadContextMenu menu, string currentField, Action<string> applyField)
    {
        // The menu is rebuilt on every opening, so the check mark always matches the VM's current
        // field.
        menu.Items.Clear();
        foreach (var field in ContentFilterFieldHelper.AvailableFields)
        {
            // IsCheckable lets the menu toggle the check itself. This does not change the VM,
            // which is only updated by the Click handler.
            var item = new RadMenuItem
            {
                Header = ContentFilterFieldHelper.GetDisplayName(field),
                IsCheckable = true,
                IsChecked = field == currentField
            };
            // The lambda captures this loop's field, because a foreach variable is a new variable
            // for each item.
            item.Click += (_, _) => applyField(field);
            menu.Items.Add(item);
        }
    }
}
