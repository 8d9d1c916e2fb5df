/*
 * Static helpers behind an artist view's options context menu and its item commands.
 * BuildOptionsContextMenu clears the menu and refills it in a fixed order: an Options entry, a
 * separator, Grouping and SubGrouping submenus, and finally a Groups submenu. Grouping and
 * SubGrouping items carry their mode in Tag and show the current global mode checked. The Groups
 * submenu is added only when the view model is grouped. The caller supplies the click handlers
 * that act on those Tags. HandleMenuCommand maps numeric tags to view-model commands or navigation
 * helpers, and GetGroupingField turns the global group mode into a property name string.
 */
using System.Linq;
using System.Threading.Tasks;
using Telerik.Windows;
using Telerik.Windows.Controls;
using Helium.App.Dialogs;
using Helium.App.Features.Options.Views;
using Helium.App.Helpers;
using Helium.App.Infrastructure.Bootstrapper;
using Helium.App.Infrastructure.Events;
using Helium.App.Models;
using Helium.App.Models.Types;
using Helium.App.ViewModels;

namespace Helium.App.Views
{
    /// <summary>
    /// Handles context menu building, grouping, and subgrouping menu setup.
    /// </summary>
    public static class ArtistViewHelpers
    {
        /// <summary>
        /// Maps the global ArtistGroupMode to the matching property name; any mode not listed here,
        /// such as no grouping, yields an empty string.
        /// </summary>
        public static string GetGroupingField()
        {
            switch (HeliumGlobal.Instance.ArtistGroupMode)
            {
                case ArtistGroupModes.ArtistLetter: return "ArtistLetter";
                case ArtistGroupModes.Country: return "Country";
                case ArtistGroupModes.Disbanded: return "Disbanded";
                case ArtistGroupModes.Formed: return "Formed";
                case ArtistGroupModes.Rating: return "Rating";
                case ArtistGroupModes.TotalItems: return "TotalItems";
                default: return string.Empty;
            }
        }

        public static void BuildOptionsContextMenu(
            RadContextMenu contextMenu,
            ArtistViewVm viewModel,
            RadRoutedEventHandler scrollToGroupClick,
            RadRoutedEventHandler changeGrouping,
            RadRoutedEventHandler changeSubGrouping)
        {
            // Clearing first lets repeated calls rebuild the menu without duplicate entries.
            contextMenu.Items.Clear();

            RadMenuItem optionsItem = new RadMenuItem { Header = TranslationHelper.GetString("Options") };
            optionsItem.Click += (_, _) => ArtistViewSettingsWindow.ShowArtistViewSettingsWindow();
            contextMenu.Items.Add(optionsItem);

            contextMenu.Items.Add(new RadMenuSeparatorItem());
            AddGroupingItems(contextMenu, changeGrouping);
            AddSubGroupingItems(contextMenu, changeSubGrouping);
            AddGroups(contextMenu, viewModel, scrollToGroupClick);
        }

        /// <summary>
        /// Tags 0 to 9 act on one artist and do nothing when artist is null; tags 0 to 5 also skip
        /// a command that is null. Tags 10 to 12 act on the whole view. Any other tag does nothing.
        /// </summary>
        public static async Task HandleMenuCommand(int tag, ArtistViewVm viewModel, HeliumArtist? artist)
        {
            switch (tag)
            {
                case 0: if (artist is not null) viewModel.ChangeArtistPictureCommand?.Execute(artist.ArtistId); break;
                case 1: if (artist is not null) viewModel.ViewOriginalCommand?.Execute(artist.ArtistId); break;
                case 2: if (artist is not null) viewModel.EditArtistCommand?.Execute(artist.ArtistId); break;
                case 3: if (artist is not null) viewModel.DownloadArtistPictureCommand?.Execute(artist.ArtistId); break;
                case 4: if (artist is not null) viewModel.ClearArtistPictureCommand?.Execute(artist.ArtistId); break;
                case 5: if (artist is not null) viewModel.RenameArtistCommand?.Execute(artist.ArtistId); break;
                case 6: if (artist is not null) GeneralAppHelpers.PerformPasteArtistImage(artist.ArtistId); break;
                case 7: if (artist is not null) await GeneralAppHelpers.BrowseArtistInMusicExplorer(artist); break;
                case 8: if (artist is not null) await GeneralAppHelpers.BrowseArtistInArtistView(artist); break;
                case 9: if (artist is not null) await GeneralAppHelpers.BrowseArtistInSearch(artist); break;
                case 10:
                    // Flips the global multi-select flag, restyles to match it, then publishes and
                    // awaits a redraw event so the view picks up the change.
                    HeliumGlobal.Instance.MultiSelectArtists = !HeliumGlobal.Instance.MultiSelectArtists;
                    StyleHelper.UpdateMultiSelectArtist(HeliumGlobal.Instance.MultiSelectArtists);
                    await ServiceLocator.Instance.EventAggregator.PublishAsync(new RedrawArtistViewEvent());
                    break;
                case 11: viewModel.SelectAllArtistsCommand.Execute(null); break;
                case 12: viewModel.SelectNoneArtistsCommand.Execute(null); break;
            }
        }

        private static void AddGroups(RadContextMenu contextMenu, ArtistViewVm viewModel, RadRoutedEventHandler scrollToGroupClick)
        {
            // Without grouping or without a Groups collection, the menu ends after the SubGrouping
            // submenu.
            if (viewModel.IsGrouped && viewModel.CollectionView?.Groups != null)
            {
                contextMenu.Items.Add(new RadMenuSeparatorItem());

                RadMenuItem groupRootItem = new RadMenuItem { Header = TranslationHelper.GetString("Groups") };

                // Group names are read by reflection from each group's Name property and sorted as
                // strings, so numeric names sort by text: "10" comes before "9".
                var orderedGroups = viewModel.CollectionView.Groups
                    .Cast<object>()
                    .Select(item => ObjectHelpers.GetPropValue(item, "Name").ToString())
                    .OrderBy(x => x)
                    .ToList();

                foreach (var group in orderedGroups)
                {
                    // Tag keeps the raw group name for the scroll handler, while the header may be
                    // reformatted by GetHeaderName.
                    RadMenuItem menuItem = new RadMenuItem { Header = GetHeaderName(group!), Tag = group };
                    menuItem.Click += scrollToGroupClick;
                    groupRootItem.Items.Add(menuItem);
                }

                contextMenu.Items.Add(groupRootItem);
            }
        }

        private static string GetHeaderName(string item)
        {
            // Only in Rating mode, and only for names that parse as a byte (0 to 255), is the name
            // shown through RatingToString; every other name is shown unchanged.
            if (HeliumGlobal.Instance.ArtistGroupMode == ArtistGroupModes.Rating &&
                byte.TryParse(item, out var number))
            {
                return GeneralAppHelpers.RatingToString(number);
            }

            return item;
        }

        private static void AddGroupingItems(RadContextMenu contextMenu, RadRoutedEventHandler changeGrouping)
        {
            RadMenuItem groupingItem = new RadMenuItem { Header = TranslationHelper.GetString("Grouping") };
            foreach (ArtistGroupContainer opt in OptionViewContentTypes.ArtistGroupContainers)
            {
                // An option with an empty DisplayName is shown as the translated "None".
                string header = string.IsNullOrEmpty(opt.DisplayName) ? TranslationHelper.GetString("None") : opt.DisplayName;
                // Checked when its GroupField equals the current global mode, so exactly the
                // active option shows a check if it is in the list.
                RadMenuItem menuItem = new RadMenuItem
                {
                    Header = header,
                    IsChecked = HeliumGlobal.Instance.ArtistGroupMode == opt.GroupField,
                    Tag = opt.GroupField
                };
                menuItem.Click += changeGrouping;
                groupingItem.Items.Add(menuItem);
            }
            contextMenu.Items.Add(groupingItem);
        }

        /// <summary>
        /// The handler parameter receives the subgrouping handler from BuildOptionsContextMenu, and
        /// the check state compares against ArtistSubGroup rather than ArtistGroupMode.
        /// </summary>
        private static void AddSubGroupingItems(RadContextMenu contextMenu, RadRoutedEventHandler changeGrouping)
        {
            RadMenuItem subgroupingItem = new RadMenuItem { Header = TranslationHelper.GetString("SubGrouping") };
            foreach (ArtistSubGroupContainer opt in OptionViewContentTypes.ArtistSubGroupContainers)
            {
                string header = string.IsNullOrEmpty(opt.DisplayName) ? TranslationHelper.GetString("None") : opt.DisplayName;
                RadMenuItem menuItem = new RadMenuItem
                {
                    Header = header,
                    IsChecked = HeliumGlobal.Instance.ArtistSubGroup == opt.GroupField,
                    Tag = opt.GroupField
                };
                menuItem.Click += changeGrouping;
                subgroupingItem.Items.Add(menuItem);
            }
            contextMenu.Items.Add(subgroupingItem);
        }
    }
}
