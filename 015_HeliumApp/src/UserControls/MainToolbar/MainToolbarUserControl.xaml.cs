/*
 * Builds a toolbar of command buttons for the main window from a stored list of items, and lets it
 * scroll and switch between horizontal and vertical layout. BuildToolbar resolves the toolbar
 * manager, reloads its item list, clears the pane and adds one element per item. The
 * browse-and-search item becomes a drop-down whose menu is rebuilt each time it opens. Every other
 * item becomes a plain button whose caption, tooltip, command and colour come from the helper
 * methods below. A click on a drop-down menu entry reads the main window's current artist, album,
 * track and matching cached label, then hands the first usable one to a navigation helper. The
 * Orientation dependency property drives UpdateOrientation, which rotates the pane's children and
 * re-aligns two scroll buttons; those buttons move the scroll viewer by a fixed step and are shown
 * or hidden from its offset whenever its size or scroll position changes.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using Helium.App.Classes;
using Helium.App.Helpers;
using Helium.App.Infrastructure.Bootstrapper;
using Helium.App.Infrastructure.Commands;
using Helium.App.Models;
using Helium.App.ViewModels;
using Telerik.Windows;
using Telerik.Windows.Controls;

namespace Helium.App.UserControls.MainToolbar;

public partial class MainToolbarUserControl
{
    /// <summary>
    /// Step in device-independent pixels that each scroll-button click moves the scroll viewer; for
    /// example, a horizontal offset of 35 becomes 25 after a left click and 45 after a right click.
    /// </summary>
    private const double ScrollAmount = 10;

    /// <summary>
    /// Translation keys for button captions, read by GetCaptionString. A command with no entry here
    /// falls back to its enum name, so entries matter most where the key differs from the name:
    /// CheckForUpdates, for instance, looks up "CheckForUpdatesMenu". A duplicate key would throw
    /// when the initializer runs at construction.
    /// </summary>
    private readonly Dictionary<ToolbarCommand, string> _toolbarCaptions = new()
    {
        { ToolbarCommand.AddToDatabase, "AddFilesToLibrary" },
        { ToolbarCommand.CdRipper, "CdRipper" },
        { ToolbarCommand.UpdateLibrary, "UpdateLibrary" },
        { ToolbarCommand.Backup, "Backup" },
        { ToolbarCommand.Restore, "Restore" },
        { ToolbarCommand.LibraryManagement, "LibraryManagement" },
        { ToolbarCommand.ManageUsers, "ManageUsers" },
        { ToolbarCommand.AdvancedSearch, "AdvancedSearch" },
        { ToolbarCommand.AdvancedTagEditor, "AdvancedTagEditor" },
        { ToolbarCommand.AnalyseFiles, "AnalyseFiles" },
        { ToolbarCommand.ArtistsView, "ArtistsView" },
        { ToolbarCommand.CheckForUpdates, "CheckForUpdatesMenu" },
        { ToolbarCommand.ClearPlayQueue, "ClearPlayQueue" },
        { ToolbarCommand.ConvertFiles, "ConvertFiles" },
        { ToolbarCommand.CopyFiles, "CopyFilesMenu" },
        { ToolbarCommand.DownloadAlbumPictures, "DownloadAlbumPicturesMenu" },
        { ToolbarCommand.DownloadArtstPictures, "DownloadArtistPictures" },
        { ToolbarCommand.DuplicateFinder, "DuplicateFinder" },
        { ToolbarCommand.EditSubtracks, "EditSubtracks" },
        { ToolbarCommand.Exit, "Exit" },
        { ToolbarCommand.GenresView, "GenresView" },
        { ToolbarCommand.JoinFile, "JoinFiles" },
        { ToolbarCommand.LabelsView, "LabelsView" },
        { ToolbarCommand.Logout, "Logout" },
        { ToolbarCommand.ManageAlbumCollections, "ManageAlbumCollections" },
        { ToolbarCommand.ManageGenres, "ManageGenresMenu" },
        { ToolbarCommand.MoveFiles, "MoveFiles" },
        { ToolbarCommand.MusicExplorer, "MusicExplorer" },
        { ToolbarCommand.Options, "Options" },
        { ToolbarCommand.ReleasesView, "ReleasesView" },
        { ToolbarCommand.RenameFiles, "RenameFiles" },
        { ToolbarCommand.RunScript, "RunScript" },
        { ToolbarCommand.SaveAlbumPicturesToTags, "SaveAlbumPicturesToTags" },
        { ToolbarCommand.SelectColumns, "SelectColumns" },
        { ToolbarCommand.SplitFile, "SplitFile" },
        { ToolbarCommand.StatisticsView, "StatisticsView" },
        { ToolbarCommand.ToggleVisualization, "ToggleVisualizations" },
        { ToolbarCommand.TracksView, "TracksView" },
        { ToolbarCommand.YearsView, "YearsView" },
        { ToolbarCommand.FileSync, "FileSyncMenu" },
        { ToolbarCommand.ToggleMultiselect, "ToggleMultiSelectMenu" },
        { ToolbarCommand.MoveFolder, "MoveFolder" },
        { ToolbarCommand.RunAction, "RunAction" },
        { ToolbarCommand.RunDefaultScript, "RunDefaultScript" },
        { ToolbarCommand.EditMultipleArtists, "EditMultipleArtists_ENDINGDOTS" },
        { ToolbarCommand.AutoTagWithDiscogs, "AutoTagWithDiscogs_ENDINGDOTS" },
        { ToolbarCommand.FilenameToTag, "FileNameToTag_ENDINGDOTS" },
        { ToolbarCommand.BrowseInWindowsExplorer, "BrowseFolderInWindowsExplorer" }
    };

    public MainToolbarUserControl()
    {
        // Must run first, because ToolbarPane, ToolbarScrollViewer and the two scroll buttons used
        // by every other method are assigned here.
        InitializeComponent();
    }

    /// <summary>
    /// Calling this again replaces all toolbar elements rather than adding to them. viewModel
    /// supplies the commands bound to plain buttons, and buttonStyle is applied only to those
    /// buttons; the browse-and-search drop-down takes its style from application resources instead.
    /// </summary>
    public void BuildToolbar(MainVm viewModel, Style buttonStyle)
    {
        var toolbarManager = ServiceLocator.Instance.Resolve<IToolbarManager>();

        // Reloading before reading ToolbarItems makes each rebuild reflect the currently stored
        // configuration.
        toolbarManager.LoadData();

        // Clearing first keeps a rebuild from duplicating buttons.
        this.ToolbarPane.Children.Clear();

        foreach (var item in toolbarManager.ToolbarItems)
        {
            // BrowseAndSearch has no entry in ToolbarCommandToCommand, so it would get a null
            // command. It is built as a drop-down whose menu is created when it opens.
            if (item.ToolbarCommand == ToolbarCommand.BrowseAndSearch)
            {
                // A missing resource, or one that is not a Style, gives null here, and the
                // drop-down then keeps its default look.
                var ddStyle = Application.Current.Resources["ToolbarRadDropDownButtonStyle"] as Style;
                // The caption is always the translated browse-and-search text; item.Caption and
                // the captions table are not consulted for this item.
                var browseAndSearchButton = new RadDropDownButton()
                {
                    Content = TranslationHelper.GetString("BrowseAndSearch", StringCasing.Normal),
                    Margin = new(0, 2, 4, 2),
                    MinWidth = 80,
                    Tag = "IsDropDown"
                };
                // The menu is built at opening time rather than here, so it uses the orientation
                // in effect when the user opens it.
                browseAndSearchButton.DropDownOpening += BrowseAndSearchOpening;

                // Any exception from applying the style or from GetToolbarColor is only logged as
                // a warning. The drop-down is still added, without whatever failed to apply.
                try
                {
                    GeneralAppHelpers.InvokeOnUiThread(() =>
                    {
                        // Style and Background are set as local values, so this Background wins
                        // over any Background setter in the style.
                        browseAndSearchButton.Style = ddStyle;
                        browseAndSearchButton.Background = GetToolbarColor(item);
                    });
                }
                catch (Exception ex)
                {
                    ServiceLocator.Instance.Log.Warning("Cannot set toolbar color (1): " + ex.Message);
                }

                this.ToolbarPane.Children.Add(browseAndSearchButton);
            }
            else
            {
                // Command is null for commands without a mapping, and clicking such a button then
                // does nothing.
                var button = new Button()
                {
                    Content = ToolbarCaption(item),
                    Margin = new Thickness(0, 2, 4, 2),
                    Command = ToolbarCommandToCommand(item.ToolbarCommand, viewModel),
                    ToolTip = GetToolbutonTooltip(item)
                };

                try
                {
                    GeneralAppHelpers.InvokeOnUiThread(() =>
                    {
                        // The local Background set on the next line overrides any Background
                        // setter in buttonStyle.
                        button.Style = buttonStyle;
                        button.Background = GetToolbarColor(item);
                    });
                }
                catch (Exception ex)
                {
                    ServiceLocator.Instance.Log.Warning("Cannot set toolbar color (2): " + ex.Message);
                }

                // As a local value, this overrides any MinWidth setter in buttonStyle.
                button.MinWidth = 80;

                this.ToolbarPane.Children.Add(button);
            }
        }

        // Runs after all children are added so the new buttons receive the rotation for the
        // current orientation. Without it, a rebuild in vertical mode would leave them unrotated
        // until Orientation changed.
        UpdateOrientation();
    }

    /// <summary>
    /// Creates a new brush from the colours held on HeliumGlobal, so a changed colour setting
    /// appears on the next BuildToolbar. Any enum value not listed falls back to gray.
    /// </summary>
    private static SolidColorBrush GetToolbarColor(ToolbarItem item)
    {
        return item.ToolbarButtonColor switch
        {
            ToolbarButtonColor.Blue => new(HeliumGlobal.Instance.BlueToolbarColor),
            ToolbarButtonColor.Green => new(HeliumGlobal.Instance.GreenToolbarColor),
            ToolbarButtonColor.Red => new(HeliumGlobal.Instance.RedToolbarColor),
            ToolbarButtonColor.Aqua => new(HeliumGlobal.Instance.AquaToolbarColor),
            ToolbarButtonColor.Grey => new(HeliumGlobal.Instance.GreyToolbarColor),
            ToolbarButtonColor.Pink => new(HeliumGlobal.Instance.PinkToolbarColor),
            ToolbarButtonColor.Yellow => new(HeliumGlobal.Instance.YellowToolbarColor),
            ToolbarButtonColor.DarkBlue => new(HeliumGlobal.Instance.DarkBlueToolbarColor),
            ToolbarButtonColor.DarkGreen => new(HeliumGlobal.Instance.DarkGreenToolbarColor),
            ToolbarButtonColor.DarkRed => new(HeliumGlobal.Instance.DarkRedToolbarColor),
            ToolbarButtonColor.DarkAqua => new(HeliumGlobal.Instance.DarkAquaToolbarColor),
            ToolbarButtonColor.DarkGrey => new(HeliumGlobal.Instance.DarkGreyToolbarColor),
            ToolbarButtonColor.DarkPink => new(HeliumGlobal.Instance.DarkPinkToolbarColor),
            ToolbarButtonColor.DarkYellow => new(HeliumGlobal.Instance.DarkYellowToolbarColor),
            ToolbarButtonColor.LightBlue => new(HeliumGlobal.Instance.LightBlueToolbarColor),
            ToolbarButtonColor.LightGreen => new(HeliumGlobal.Instance.LightGreenToolbarColor),
            ToolbarButtonColor.LightRed => new(HeliumGlobal.Instance.LightRedToolbarColor),
            ToolbarButtonColor.LightAqua => new(HeliumGlobal.Instance.LightAquaToolbarColor),
            ToolbarButtonColor.LightGrey => new(HeliumGlobal.Instance.LightGreyToolbarColor),
            ToolbarButtonColor.LightPink => new(HeliumGlobal.Instance.LightPinkToolbarColor),
            ToolbarButtonColor.LightYellow => new(HeliumGlobal.Instance.LightYellowToolbarColor),
            _ => new(Colors.Gray),
        };
    }

    /// <summary>
    /// Handles clicks on browse-and-search menu entries. item.Tag is matched against BsItemTags
    /// values cast to int, so a Tag that is not a boxed int matches no case and the click does
    /// nothing.
    /// </summary>
    private async void OnBSItemClick(object? sender, RadRoutedEventArgs args)
    {
        if (sender is not RadMenuItem item)
        {
            return;
        }

        // All selection state is gathered before the switch. Each case then tries the most
        // specific object its target allows, in a fixed order, and does nothing if none is
        // available.
        var selectedArtists = await GeneralAppHelpers.GetMainWindow.SelectedArtistsAsync();
        // The null-conditional call and FirstOrDefault give null for a null or empty selection;
        // only the first selected artist is used.
        var artist = selectedArtists?.FirstOrDefault();

        var selectedAlbum = GeneralAppHelpers.GetMainWindow.SelectedAlbum;
        // The as-cast gives null when the selection is not a HeliumAlbum, and the cases then fall
        // through to the track.
        var album = selectedAlbum as Helium.Models.HeliumAlbum;

        var nTracks = GeneralAppHelpers.GetMainWindow.SelectedNeonTracks;
        // Only the first selected track counts, and only when it is a HeliumTrack.
        var track = nTracks?.FirstOrDefault() as Models.Types.HeliumTrack;

        // The track's Publisher is the label name to look for; with no track, an empty string is
        // searched instead.
        var labelString = track is not null ? track.Publisher : string.Empty;
        // Names are compared case-insensitively under the current culture. When nothing matches,
        // FirstOrDefault returns the default entry, whose Value is null for a reference type, and
        // the label cases then fall back to album or track.
        var selectedLabel = ServiceLocator.Instance.LabelCache.Data
            .FirstOrDefault(x =>
                x.Value.LabelName.Equals(labelString, StringComparison.CurrentCultureIgnoreCase));
        var label = selectedLabel.Value;

        switch (item.Tag)
        {
            // Artist targets try artist, then album, then track. Each helper is called with
            // whichever of these was found, so the order decides which object the navigation is
            // based on.
            case (int)BsItemTags.ArtistInMusicExplorer:
                if (artist is not null)
                {
                    await GeneralAppHelpers.BrowseArtistInMusicExplorer(artist);
                }
                else if (album is not null)
                {
                    await GeneralAppHelpers.BrowseArtistInMusicExplorer(album);
                }
                else if (track is not null)
                {
                    await GeneralAppHelpers.BrowseArtistInMusicExplorer(track);
                }
                break;

            // The same artist, album and track fallback order applies, with the artist view as the
            // target.
            case (int)BsItemTags.ArtistInArtistView:
                if (artist is not null)
                {
                    await GeneralAppHelpers.BrowseArtistInArtistView(artist);
                }
                else if (album is not null)
                {
                    await GeneralAppHelpers.BrowseArtistInArtistView(album);
                }
                else if (track is not null)
                {
                    await GeneralAppHelpers.BrowseArtistInArtistView(track);
                }


                break;

            // The same fallback order applies, with the search as the target.
            case (int)BsItemTags.ArtistInSearch:

                if(artist is not null)
                {
                    await GeneralAppHelpers.BrowseArtistInSearch(artist);
                }
                else if (album is not null)
                {
                    await GeneralAppHelpers.BrowseArtistInSearch(album);
                }
                else if (track is not null)
                {
                    await GeneralAppHelpers.BrowseArtistInSearch(track);
                }

                break;
            

            // Album targets skip the selected artist and use only the album, or else the track.
            case (int)BsItemTags.AlbumInMusicExplorer:
                               

                if (album is not null)
                {
                     await GeneralAppHelpers.BrowseAlbumInMusicExplorer(album);
                }
                else if (track is not null)
                {
                    await GeneralAppHelpers.BrowseAlbumInMusicExplorer(track);
                }    


                break;

            // Album, then track, with the album view as the target.
            case (int)BsItemTags.AlbumInAlbumView:

                if (album is not null)
                {
                    await GeneralAppHelpers.BrowseAlbumInAlbumView(album);
                }
                else if (track is not null)
                {
                    await GeneralAppHelpers.BrowseAlbumInAlbumView(track);
                }
                break;

            // Album, then track, with the search as the target.
            case (int)BsItemTags.AlbumInSearch:

                if (album is not null)
                {
                    await GeneralAppHelpers.BrowseAlbumInSearch(album);
                }
                else if (track is not null)
                {
                    await GeneralAppHelpers.BrowseAlbumInSearch(track);
                }

                break;
        

            // Genre and year targets use only the album, or else the track; the selected artist is
            // ignored.
            case (int)BsItemTags.GenreInMusicExplorer:

                if (album is not null)
                {
                    await GeneralAppHelpers.BrowseGenreInMusicExplorer(album);
                }
                else if (track is not null)
                {
                    await GeneralAppHelpers.BrowseGenreInMusicExplorer(track);
                }

                break;

            case (int)BsItemTags.GenreInGenreView:

                if (album is not null)
                {
                    await GeneralAppHelpers.BrowseGenreInGenreView(album);
                }
                else if (track is not null)
                {
                    await GeneralAppHelpers.BrowseGenreInGenreView(track);
                }
                break;

            case (int)BsItemTags.YearInMusicExplorer:

                if (album is not null)
                {
                    await GeneralAppHelpers.BrowseYearInMusicExplorer(album);
                }
                else if (track is not null)
                {
                    await GeneralAppHelpers.BrowseYearInMusicExplorer(track);
                }
                break;

            case (int)BsItemTags.YearInYearView:

                if (album is not null)
                {
                    await GeneralAppHelpers.BrowseYearInYearView(album);
                }
                else if (track is not null)
                {
                    await GeneralAppHelpers.BrowseYearInYearView(track);
                }
                break;

            // Label targets first try the cached label matched from the track's publisher, then
            // the album, then the track.
            case (int)BsItemTags.LabelInMusicExplorer:

                if (label is not null)
                {
                    await GeneralAppHelpers.BrowseLabelInMusicExplorer(label);
                }
                else if (album is not null)
                {
                    await GeneralAppHelpers.BrowseLabelInMusicExplorer(album);
                }
                else if (track is not null)
                {
                    await GeneralAppHelpers.BrowseLabelInMusicExplorer(track);
                }
                break;

            // The same label, album and track order applies, with the label view as the target.
            case (int)BsItemTags.LabelInLabelView:

                if (label is not null)
                {
                    await GeneralAppHelpers.BrowseLabelInLabelView(label);
                }
                else if (album is not null)
                {
                    await GeneralAppHelpers.BrowseLabelInLabelView(album);
                }
                else if (track is not null)
                {
                    await GeneralAppHelpers.BrowseLabelInLabelView(track);
                }

                break;

            // Folder targets use the album, or else the track.
            case (int)BsItemTags.FolderInMusicExplorer:

                if (album is not null)
                {
                    await GeneralAppHelpers.BrowseFolderInMusicExplorer(album);
                }
                else if (track is not null)
                {
                    await GeneralAppHelpers.BrowseFolderInMusicExplorer(track);
                }

                break;

            // Same album-then-track order, opening the folder in Windows Explorer.
            case (int)BsItemTags.FolderInWindowsExplorer:

                if (album is not null)
                {
                    await GeneralAppHelpers.BrowseFolderInWindowsExplorer(album);
                }
                else if (track is not null)
                {
                    GeneralAppHelpers.BrowseFolderInWindowsExplorer(track);
                }

                break;
        }
    }

    /// <summary>
    /// Builds a fresh context menu on every opening and assigns it as the drop-down content.
    /// StaysOpen set to false lets the menu close when the user clicks elsewhere.
    /// </summary>
    private void BrowseAndSearchOpening(object sender, EventArgs e)
    {
        if (sender is not RadDropDownButton ddb)
        {
            return;
        }

        var ctx = new RadContextMenu()
        {
            StaysOpen = false
        };

        // In vertical mode UpdateOrientation rotates the toolbar elements by 90 degrees; the menu
        // is given the opposite rotation.
        if (this.Orientation == Orientation.Vertical)
        {
            ctx.LayoutTransform = new RotateTransform(-90);
        }

        // OnBSItemClick is passed so the returned entries route their clicks to it. The six
        // entries are added in the order they are returned.
        var (artistInMeMenuItem, artistInArtistViewMenuItem, artistInSearchItem, albumInMeMenuItem, albumInViewMenuItem, albumInSearchItem) = MenuBuilder.GetBrowseAndSearchItems(OnBSItemClick);

        ctx.Items.Add(artistInMeMenuItem);
        ctx.Items.Add(artistInArtistViewMenuItem);
        ctx.Items.Add(artistInSearchItem);
        ctx.Items.Add(albumInMeMenuItem);
        ctx.Items.Add(albumInViewMenuItem);
        ctx.Items.Add(albumInSearchItem);

        ddb.DropDownContent = ctx;
    }

    /// <summary>
    /// Each of the three default-action slots shows the name of the action currently chosen for it.
    /// When none is chosen, the slot shows the translated "NoActionSelected" text. Names are read
    /// at build time, so a changed choice appears only after the next BuildToolbar. All other
    /// commands go through GetCaptionString.
    /// </summary>
    private string ToolbarCaption(ToolbarItem item)
    {
        if (item.ToolbarCommand == ToolbarCommand.RunDefaultAction1)
        {
            return string.IsNullOrEmpty(HeliumGlobal.Instance.SelectedToolbarAction1Name)
                ? TranslationHelper.GetString("NoActionSelected", StringCasing.Normal)
                : HeliumGlobal.Instance.SelectedToolbarAction1Name;
        }
        else if (item.ToolbarCommand == ToolbarCommand.RunDefaultAction2)
        {
            return string.IsNullOrEmpty(HeliumGlobal.Instance.SelectedToolbarAction2Name)
                ? TranslationHelper.GetString("NoActionSelected", StringCasing.Normal)
                : HeliumGlobal.Instance.SelectedToolbarAction2Name;
        }
        else if (item.ToolbarCommand == ToolbarCommand.RunDefaultAction3)
        {
            return string.IsNullOrEmpty(HeliumGlobal.Instance.SelectedToolbarAction3Name)
                ? TranslationHelper.GetString("NoActionSelected", StringCasing.Normal)
                : HeliumGlobal.Instance.SelectedToolbarAction3Name;
        }
        else
        {
            return GetCaptionString(item);
        }
    }

    /// <summary>
    /// A non-empty item.Caption wins. Otherwise the translation key comes from _toolbarCaptions, or
    /// from the enum name if the command is not in the table. For example, ManageGenres without a
    /// caption looks up "ManageGenresMenu", while PlaylistsView, which is absent from the table,
    /// looks up "PlaylistsView".
    /// </summary>
    private string GetCaptionString(ToolbarItem item)
    {
        var translationKey = _toolbarCaptions.TryGetValue(item.ToolbarCommand, out var translationKey1) ? translationKey1 : item.ToolbarCommand.ToString();

        return !string.IsNullOrEmpty(item.Caption)
            ? item.Caption
            : TranslationHelper.GetString(translationKey, StringCasing.Normal);
    }

    /// <summary>
    /// Maps a toolbar command to the view model's RelayCommand and returns null for any command not
    /// listed, such as BrowseAndSearch. Most cases return existing view-model properties, but
    /// ToggleVisualization builds a new command on each call.
    /// </summary>
    public static RelayCommand? ToolbarCommandToCommand(ToolbarCommand toolbarCommand, MainVm vm)
    {
        return toolbarCommand switch
        {
            ToolbarCommand.AddToDatabase => vm.AddToDatabaseCommand,
            ToolbarCommand.AdvancedSearch => vm.AdvancedSearchCommand,
            ToolbarCommand.AdvancedTagEditor => vm.AteSelectedCommand,
            ToolbarCommand.AnalyseFiles => vm.AnalyseFilesCommand,
            ToolbarCommand.ArtistsView => vm.ArtistsViewCommand,
            ToolbarCommand.Backup => vm.BackupCommand,
            ToolbarCommand.CdRipper => vm.CdRipperCommand,
            ToolbarCommand.CheckForUpdates => vm.CheckForUpdatesCommand,
            ToolbarCommand.ConvertFiles => vm.ConvertCommand,
            ToolbarCommand.CopyFiles => vm.CopyTracksCommand,
            ToolbarCommand.CopyTags => vm.CopyTagsCommand,
            ToolbarCommand.DownloadAlbumPictures => vm.DownloadAlbumPicturesCommand,
            ToolbarCommand.DownloadArtstPictures => vm.DownloadArtistPicturesCommand,
            ToolbarCommand.DuplicateFinder => vm.DuplicateFinderCommand,
            ToolbarCommand.EditSubtracks => vm.SubtrackCommand,
            ToolbarCommand.Exit => vm.ExitCommand,
            ToolbarCommand.GenresView => vm.GenresViewCommand,
            ToolbarCommand.JoinFile => vm.JoinFilesCommand,
            ToolbarCommand.LabelsView => vm.LabelsViewCommand,
            ToolbarCommand.LibraryManagement => vm.LibraryManagementCommand,
            ToolbarCommand.Logout => vm.LogoutCommand,
            ToolbarCommand.ManageAlbumCollections => vm.ManageCollectionsCommand,
            ToolbarCommand.ManageGenres => vm.ManageGenresCommand,
            ToolbarCommand.ManageUsers => vm.UserManagerCommand,
            ToolbarCommand.MoveFiles => vm.MoveTracksCommand,
            ToolbarCommand.MusicExplorer => vm.MusicExplorerCommand,
            ToolbarCommand.MyComputerView => vm.MyComputerViewCommand,
            ToolbarCommand.Options => vm.SettingsCommand,
            ToolbarCommand.PlaylistsView => vm.PlaylistsViewCommand,
            ToolbarCommand.ReleasesView => vm.ReleasesViewCommand,
            ToolbarCommand.RenameFiles => vm.TagToFilenameCommand,
            ToolbarCommand.Restore => vm.RestoreCommand,
            ToolbarCommand.RunScript => vm.RunScriptCommand,
            ToolbarCommand.SaveAlbumPicturesToTags => vm.SaveAlbumPicturesToTagsCommand,
            ToolbarCommand.SplitFile => vm.SplitFileCommand,
            ToolbarCommand.StatisticsView => vm.StatisticsViewCommand,
            ToolbarCommand.TagEditor => vm.TeSelectedCommand,
            ToolbarCommand.TracksView => vm.TracksViewCommand,
            ToolbarCommand.UpdateLibrary => vm.UpdateLibraryCommand,
            ToolbarCommand.YearsView => vm.YearsViewCommand,
            ToolbarCommand.ClearPlayQueue => vm.ClearPlayQueueCommand,
            ToolbarCommand.SelectColumns => vm.SelectColumnsCommand,
            ToolbarCommand.FileSync => vm.FileSyncCommand,
            ToolbarCommand.ToggleMultiselect => vm.ToggleMultiSelectCommand,
            ToolbarCommand.MoveFolder => vm.MoveFolderCommand,
            ToolbarCommand.RunAction => vm.RunActionCommand,
            ToolbarCommand.RunDefaultAction1 => vm.RunDefaultAction1Command,
            ToolbarCommand.RunDefaultAction2 => vm.RunDefaultAction2Command,
            ToolbarCommand.RunDefaultAction3 => vm.RunDefaultAction3Command,
            ToolbarCommand.RunDefaultScript => vm.RunDefaultScriptCommand,
            ToolbarCommand.EditMultipleArtists => vm.EditMultipleArtistInfoCommand,
            ToolbarCommand.AutoTagWithDiscogs => vm.CalculateDiscogsIdsForReleasesCommand,
            ToolbarCommand.FilenameToTag => vm.FilenameToTagCommand,
            ToolbarCommand.BrowseInWindowsExplorer => vm.BrowseInWindowsExplorerCommand,
            // Shows the visualizations view, or goes back to the page it was opened from.
            ToolbarCommand.ToggleVisualization => new RelayCommand(_ =>
            {
                // The choice is made from the active page at click time, not at build time.
                var nav = ServiceLocator.Instance.NavigationService;
                // The navigation task is discarded, so the command returns at once without
                // awaiting it. When leaving Visualizations and Peek is null, DefaultPage is used
                // instead.
                _ = nav.ActivePage == Helium.App.Models.Types.ViewTypes.Visualizations
                    ? nav.NavigateAsync(Helium.Abstractions.Types.NavigationRequest.FromNavigationArguments(nav.NavigationStack.Peek ?? nav.NavigationStack.DefaultPage))
                    : nav.NavigateAsync(new Helium.Abstractions.Types.NavigationRequest { Page = Helium.Abstractions.Types.NavPageType.Visualizations });
            }),
            _ => null,
        };
    }

    /// <summary>
    /// For the three default-action slots this repeats ToolbarCaption's checks, and every other
    /// item delegates to ToolbarCaption, so the tooltip always equals the caption.
    /// </summary>
    private string GetToolbutonTooltip(ToolbarItem item)
    {
        if (item.ToolbarCommand == ToolbarCommand.RunDefaultAction1)
        {
            return string.IsNullOrEmpty(HeliumGlobal.Instance.SelectedToolbarAction1Name)
                ? TranslationHelper.GetString("NoActionSelected", StringCasing.Normal)
                : HeliumGlobal.Instance.SelectedToolbarAction1Name;
        }
        else if (item.ToolbarCommand == ToolbarCommand.RunDefaultAction2)
        {
            return string.IsNullOrEmpty(HeliumGlobal.Instance.SelectedToolbarAction2Name)
                ? TranslationHelper.GetString("NoActionSelected", StringCasing.Normal)
                : HeliumGlobal.Instance.SelectedToolbarAction2Name;
        }
        else if (item.ToolbarCommand == ToolbarCommand.RunDefaultAction3)
        {
            return string.IsNullOrEmpty(HeliumGlobal.Instance.SelectedToolbarAction3Name)
                ? TranslationHelper.GetString("NoActionSelected", StringCasing.Normal)
                : HeliumGlobal.Instance.SelectedToolbarAction3Name;
        }
        else
        {
            return ToolbarCaption(item);
        }
    }

    /// <summary>
    /// Scrolls backwards along the active axis, which means up in vertical mode. The scroll viewer
    /// keeps offsets within its range, so a step below zero stops at the start.
    /// </summary>
    private void ScrollLeftButton_Click(object sender, RoutedEventArgs e)
    {
        if (this.Orientation == Orientation.Vertical)
        {
            ToolbarScrollViewer.ScrollToVerticalOffset(ToolbarScrollViewer.VerticalOffset - ScrollAmount);
        }
        else
        {
            ToolbarScrollViewer.ScrollToHorizontalOffset(ToolbarScrollViewer.HorizontalOffset - ScrollAmount);
        }
    }

    /// <summary>
    /// Scrolls forwards along the active axis, which means down in vertical mode; offsets past
    /// ScrollableWidth or ScrollableHeight stop at the end.
    /// </summary>
    private void ScrollRightButton_Click(object sender, RoutedEventArgs e)
    {
        if (this.Orientation == Orientation.Vertical)
        {
            ToolbarScrollViewer.ScrollToVerticalOffset(ToolbarScrollViewer.VerticalOffset + ScrollAmount);
        }
        else
        {
            ToolbarScrollViewer.ScrollToHorizontalOffset(ToolbarScrollViewer.HorizontalOffset + ScrollAmount);
        }
    }

    /// <summary>
    /// Adding or removing buttons changes the pane's size, so visibility is rechecked here after a
    /// rebuild.
    /// </summary>
    private void ToolbarPane_SizeChanged(object sender, SizeChangedEventArgs e)
    {
        UpdateScrollButtonVisibility();
    }

    /// <summary>
    /// Also fires after scroll-button clicks and other offset changes, keeping the buttons in step
    /// with the position.
    /// </summary>
    private void ToolbarScrollViewer_ScrollChanged(object sender, ScrollChangedEventArgs e)
    {
        UpdateScrollButtonVisibility();
    }

    /// <summary>
    /// Along the active axis, the back button is shown only when not at the start and the forward
    /// button only when not at the end. Both are hidden when there is nothing to scroll. With
    /// ScrollableWidth 120, an offset of 0 shows only the right button, 120 shows only the left,
    /// and 50 shows both.
    /// </summary>
    private void UpdateScrollButtonVisibility()
    {
        if (this.Orientation == Orientation.Vertical)
        {
            if (ToolbarScrollViewer.ScrollableHeight > 0)
            {
                ScrollLeftButton.Visibility = ToolbarScrollViewer.VerticalOffset > 0
                    ? Visibility.Visible
                    : Visibility.Collapsed;
                ScrollRightButton.Visibility = ToolbarScrollViewer.VerticalOffset < ToolbarScrollViewer.ScrollableHeight
                    ? Visibility.Visible
                    : Visibility.Collapsed;
            }
            else
            {
                ScrollLeftButton.Visibility = Visibility.Collapsed;
                ScrollRightButton.Visibility = Visibility.Collapsed;
            }
        }
        else
        {
            if (ToolbarScrollViewer.ScrollableWidth > 0)
            {
                ScrollLeftButton.Visibility = ToolbarScrollViewer.HorizontalOffset > 0
                    ? Visibility.Visible
                    : Visibility.Collapsed;
                ScrollRightButton.Visibility = ToolbarScrollViewer.HorizontalOffset < ToolbarScrollViewer.ScrollableWidth
                    ? Visibility.Visible
                    : Visibility.Collapsed;
            }
            else
            {
                ScrollLeftButton.Visibility = Visibility.Collapsed;
                ScrollRightButton.Visibility = Visibility.Collapsed;
            }
        }
    }

    /// <summary>
    /// Defaults to Horizontal. The callback runs only when the value actually changes, which is why
    /// BuildToolbar also calls UpdateOrientation directly.
    /// </summary>
    public static readonly DependencyProperty OrientationProperty =
        DependencyProperty.Register("Orientation", typeof(Orientation), typeof(MainToolbarUserControl),
            new PropertyMetadata(Orientation.Horizontal, OnOrientationChanged));

    public Orientation Orientation
    {
        get => (Orientation)GetValue(OrientationProperty);
        set => SetValue(OrientationProperty, value);
    }

    /// <summary>
    /// The static callback receives the instance whose value changed and forwards it to that
    /// instance's UpdateOrientation.
    /// </summary>
    private static void OnOrientationChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
    {
        if (d is MainToolbarUserControl toolbar)
        {
            toolbar.UpdateOrientation();
        }
    }

    /// <summary>
    /// Applies the orientation to the pane, the scroll viewer, the scroll buttons and the pane's
    /// current children. Children added later are not rotated until this runs again.
    /// </summary>
    private void UpdateOrientation()
    {
        // Update ToolbarPane orientation
        ToolbarPane.Orientation = Orientation;

        // Update ScrollViewer scroll direction
        if (Orientation == Orientation.Vertical)
        {
            // Only the active axis scrolls. Disabled on the other axis limits the content to the
            // viewport's size in that direction.
            ToolbarScrollViewer.VerticalScrollBarVisibility = ScrollBarVisibility.Auto;
            ToolbarScrollViewer.HorizontalScrollBarVisibility = ScrollBarVisibility.Disabled;

            // Align scroll buttons for vertical orientation
            ScrollLeftButton.HorizontalAlignment = HorizontalAlignment.Center;
            ScrollLeftButton.VerticalAlignment = VerticalAlignment.Top;
            ScrollRightButton.HorizontalAlignment = HorizontalAlignment.Center;
            ScrollRightButton.VerticalAlignment = VerticalAlignment.Bottom;

            // Rotate toolbar buttons 90 degrees
            foreach (var element in ToolbarPane.Children)
            {
                if (element is FrameworkElement fe)
                {
                    // A LayoutTransform rather than a render transform, so layout measures the
                    // rotated size and the stacked buttons take their rotated height.
                    fe.LayoutTransform = new RotateTransform(90);
                }
            }

            // Update arrow icons (vertical: left=up, right=down)
            ScrollLeftButton.Content = "\uE70E"; // Chevron Up
            // Width and height swap between 24 by 20 and 20 by 24 so each button is wider along
            // the toolbar's cross axis.
            ScrollLeftButton.Width = 24;
            ScrollLeftButton.Height = 20;
            ScrollRightButton.Content = "\uE70D"; // Chevron Down
            ScrollRightButton.Width = 24;
            ScrollRightButton.Height = 20;
        }
        else
        {
            ToolbarScrollViewer.VerticalScrollBarVisibility = ScrollBarVisibility.Disabled;
            ToolbarScrollViewer.HorizontalScrollBarVisibility = ScrollBarVisibility.Auto;

            // Restore horizontal alignment for scroll buttons
            ScrollLeftButton.HorizontalAlignment = HorizontalAlignment.Left;
            ScrollLeftButton.VerticalAlignment = VerticalAlignment.Center;
            ScrollRightButton.HorizontalAlignment = HorizontalAlignment.Right;
            ScrollRightButton.VerticalAlignment = VerticalAlignment.Center;

            // Remove rotation from toolbar buttons
            foreach (var element in ToolbarPane.Children)
            {
                if (element is FrameworkElement fe)
                {
                    // Clearing the transform restores normal layout; BuildToolbar's new elements
                    // have none to begin with.
                    fe.LayoutTransform = null;
                }
            }

            // Update arrow icons (horizontal: left=start/left, right=end/right)
            ScrollLeftButton.Content = "\uE76B"; // Chevron Left (Start)
            // The horizontal sizes mirror the vertical ones set above.
            ScrollLeftButton.Width = 20;
            ScrollLeftButton.Height = 24;
            ScrollRightButton.Content = "\uE76C"; // Chevron Right (End)
            ScrollRightButton.Width = 20;
            ScrollRightButton.Height = 24;
        }
    }
}
