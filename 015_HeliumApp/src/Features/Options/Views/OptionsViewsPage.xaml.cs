/*
 * Moves the view settings between HeliumGlobal.Instance and this page's controls. Populate builds
 * one combo list for each grouping enum and sets the check boxes, and SaveSettings reads them back
 * into the same singleton. Each enum value is wrapped in a container that pairs it with its
 * translated name, so a combo shows text while SaveSettings takes the enum value from the chosen
 * container. Populate should run before SaveSettings, because until then the combos hold no items
 * and the check boxes would save as off.
 */
using System.Linq;
using System.Windows.Controls;
using Helium.App.Helpers;
using Helium.App.Models;
using Helium.App.Models.Types;

namespace Helium.App.Features.Options.Views;

/// <summary>
/// The view options: how the album and artist views group their items, and the list flags.
/// </summary>
public partial class OptionsViewsPage : Page, IOptionsPage
{
    public OptionsViewsPage()
    {
        InitializeComponent();
    }

    public string SearchContents { get; set; }

    public void Populate()
    {
        var hg = HeliumGlobal.Instance;

        // Enum.GetValues returns the values in ascending numeric order. Each value's name from
        // ToString is the key passed to TranslationHelper.GetString for its display text.
        var albumGroups = Enum.GetValues<AlbumGroupModes>()
            .Select(x => new AlbumGroupContainer { GroupField = x, DisplayName = TranslationHelper.GetString(x.ToString()) }).ToList();
        AlbumGroupComboBox.ItemsSource = albumGroups;
        // The containers are new objects on each call, so the stored mode is found by comparing
        // enum values; if none matches, FirstOrDefault gives null and the combo shows no
        // selection.
        AlbumGroupComboBox.SelectedItem = albumGroups.FirstOrDefault(x => x.GroupField == hg.AlbumGroupMode);

        var artistGroups = Enum.GetValues<ArtistGroupModes>()
            .Select(x => new ArtistGroupContainer { GroupField = x, DisplayName = TranslationHelper.GetString(x.ToString()) }).ToList();
        ArtistGroupComboBox.ItemsSource = artistGroups;
        ArtistGroupComboBox.SelectedItem = artistGroups.FirstOrDefault(x => x.GroupField == hg.ArtistGroupMode);

        var artistSubGroups = Enum.GetValues<ArtistSubGroup>()
            .Select(x => new ArtistSubGroupContainer { GroupField = x, DisplayName = TranslationHelper.GetString(x.ToString()) }).ToList();
        ArtistSubGroupComboBox.ItemsSource = artistSubGroups;
        ArtistSubGroupComboBox.SelectedItem = artistSubGroups.FirstOrDefault(x => x.GroupField == hg.ArtistSubGroup);

        AlbumGroupingDescending.IsChecked = hg.AlbumGroupingDescending;
        ArtistGroupingDescending.IsChecked = hg.ArtistGroupingDescending;
        NoGroupingInAlbumDetails.IsChecked = hg.NoGroupingInAlbumDetails;
        NoGroupingInArtistDetails.IsChecked = hg.NoGroupingInArtistDetails;
        ShowColumnFilters.IsChecked = hg.ShowColumnFilters;
        AutoSizeColumns.IsChecked = hg.AutoSizeColumns;
        HideTextOnIconColumns.IsChecked = hg.HideTextOnIconColumns;
        ShowParentTrackForSubtracks.IsChecked = hg.ShowParentTrackForSubtracks;
        UseSortOrder.IsChecked = hg.UseSortOrder;
        ShowSortOrderValues.IsChecked = hg.ShowSortOrderValues;
        AutoSetSortOrder.IsChecked = hg.AutoSetSortOrder;
    }

    /// <summary>
    /// A combo with nothing selected keeps the stored grouping.
    /// </summary>
    public void SaveSettings()
    {
        var hg = HeliumGlobal.Instance;
        // The type pattern is false for a null selection, so a combo with nothing selected keeps
        // the stored mode. It also needs the container type that Populate put into the list.
        if (AlbumGroupComboBox.SelectedItem is AlbumGroupContainer album) hg.AlbumGroupMode = album.GroupField;
        if (ArtistGroupComboBox.SelectedItem is ArtistGroupContainer artist) hg.ArtistGroupMode = artist.GroupField;
        if (ArtistSubGroupComboBox.SelectedItem is ArtistSubGroupContainer sub) hg.ArtistSubGroup = sub.GroupField;
        // IsChecked is null only for an indeterminate three-state box, and ?? false stores that
        // case as off.
        hg.AlbumGroupingDescending = AlbumGroupingDescending.IsChecked ?? false;
        hg.ArtistGroupingDescending = ArtistGroupingDescending.IsChecked ?? false;
        hg.NoGroupingInAlbumDetails = NoGroupingInAlbumDetails.IsChecked ?? false;
        hg.NoGroupingInArtistDetails = NoGroupingInArtistDetails.IsChecked ?? false;
        hg.ShowColumnFilters = ShowColumnFilters.IsChecked ?? false;
        hg.AutoSizeColumns = AutoSizeColumns.IsChecked ?? false;
        hg.HideTextOnIconColumns = HideTextOnIconColumns.IsChecked ?? false;
        hg.ShowParentTrackForSubtracks = ShowParentTrackForSubtracks.IsChecked ?? false;
        hg.UseSortOrder = UseSortOrder.IsChecked ?? false;
        hg.ShowSortOrderValues = ShowSortOrderValues.IsChecked ?? false;
        hg.AutoSetSortOrder = AutoSetSortOrder.IsChecked ?? false;
    }
}
