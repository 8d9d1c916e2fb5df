/*
 * Builds WPF context and drop-down menus on Telerik controls for the artist, label, album and
 * playlist views, the Music Explorer tree and the main window, and lists shader files from disk.
 * Each Build method takes a menu or root item and returns at once when it is null. Otherwise it
 * clears the items and adds fresh ones through CreateItem and AddItem, so a menu can be rebuilt on
 * every opening without duplicates. Most entries share the one click handler the caller passes and
 * are told apart by their Tag; a few carry an ICommand with a CommandParameter, or their own
 * lambda, instead. Check marks, enabled states, collection membership and the lists of scripts,
 * plug-ins and applications are read once while building, so a menu shows the state at the moment
 * it was built. The Music Explorer builders go through StartMenu, which clears the menu and can
 * also select the clicked tree node before any entry is added.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.Json;
using System.Windows.Input;
using Helium.App.Classes;
using Helium.App.ContentDatasources;
using Helium.App.Features.ContextMenuDesigner;
using Helium.App.Features.TagDownloader;
using Helium.App.Infrastructure.Bootstrapper;
using Helium.App.Models;
using Helium.App.Models.Helpers;
using Helium.App.PluginEngines.GeneralPlugins.Interfaces;
using Helium.App.Types;
using Helium.App.UserControls.MainToolbar;
using Helium.App.ViewModels;
using HeliumNet.App.Shaders;
using Telerik.Windows;
using Telerik.Windows.Controls;

namespace Helium.App.Helpers;

/// <summary>
/// Builds the fixed context menus of the views (artists, labels, albums, Music Explorer nodes,
/// playlists) and the plug-in, script and external application menus of the main window. Every
/// menu is rebuilt when it opens: its items are cleared and added again. Item clicks go to the
/// caller's handler, which reads the item's Tag: a boxed int (the menu's command code), or an
/// argument object (ScriptExecArgs, AlbumCollectionArgs, AteReltypeItem) for the generated entries.
/// </summary>
public static class MenuBuilder
{
    /// <summary>
    /// Command codes of the artist and label menus; the items carry them as boxed ints.
    /// </summary>
    public enum Eum
    {
        /// <summary>
        /// Eum has no explicit values, so the members count up from 0 in the order listed:
        /// ArtistChangePicture is 0 and SelectNone is 12. Inserting or reordering a member shifts
        /// every later code, and the handlers see only the int in Tag, so this order is part of the
        /// contract.
        /// </summary>
        ArtistChangePicture,
        ArtistViewOriginal,
        ArtistEdit,
        ArtistDownloadImage,
        ArtistDeleteImage,
        EditRename,
        PasteImage,
        BrowseMusicExplorer,
        BrowseArtistView,
        BrowseSearch,
        ToggleMultiSelect,
        SelectAll,
        SelectNone
    }

    // Command codes of the album menu (the ids the album handlers map to their commands).
    private const int AlbumEnqueueNext = 0;
    /// <summary>
    /// The album codes are not contiguous: 22 and 23 are not used in this list and
    /// AlbumBrowseSelected sits at 24. They start at 0 like the Music Explorer codes, so the same
    /// int means different commands in the two sets, and a tag value is meaningful only together
    /// with the menu it came from.
    /// </summary>
    private const int AlbumEnqueueLast = 1;
    private const int AlbumAte = 2;
    private const int AlbumChangePicture = 3;
    private const int AlbumViewOriginal = 4;
    private const int AlbumDelete = 5;
    private const int AlbumOpenInExplorer = 6;
    private const int AlbumAddToPlaylist = 7;
    private const int AlbumDownloadPicture = 8;
    private const int AlbumBrowseFolderInMe = 9;
    private const int AlbumClearPicture = 10;
    private const int AlbumRename = 11;
    private const int AlbumSavePictureToTags = 12;
    private const int AlbumNewCollection = 13;
    private const int AlbumEditReview = 14;
    /// <summary>
    /// ToggleMultiSelect, SelectAll and SelectNone must stay the consecutive values 15 to 17.
    /// BuildAlbumsMenu finds the select entries by testing the tag against that range, so a new
    /// code placed inside it would be greyed with them, and a moved one would escape.
    /// </summary>
    private const int AlbumToggleMultiSelect = 15;
    private const int AlbumSelectAll = 16;
    private const int AlbumSelectNone = 17;
    private const int AlbumLoadPictureFromTags = 18;
    private const int AlbumAssignToVolume = 19;
    private const int AlbumResetVolume = 20;
    private const int AlbumFileSync = 21;
    private const int AlbumBrowseSelected = 24;

    // Command codes of the Music Explorer node menus (read by the explorer's click handler).
    private const int MeCopyFolder = 0;
    /// <summary>
    /// The Me and Mc codes share one numbering with no repeats: 0 to 25, then 29 to 47, then 51,
    /// with 26 to 28 and 48 to 50 unused. A new code must avoid every value here, because the node
    /// menus below draw from the whole set.
    /// </summary>
    private const int MeMoveFolder = 1;
    private const int MeRenameFolder = 2;
    private const int MeExploreFolder = 3;
    private const int MeRemoveFolder = 4;
    private const int MeRenameArtist = 5;
    private const int MeRenameAlbum = 6;
    private const int MeUpdateFolder = 7;
    private const int MeArtistDetails = 8;
    private const int MeAlbumDetails = 9;
    private const int MeManageVolumes = 10;
    private const int MeManageCollections = 11;
    private const int MeEditTags = 12;
    private const int MeFileSync = 13;
    private const int MeRefresh = 14;
    private const int MeNewPlaylistFolder = 15;
    private const int MeNewPlaylist = 16;
    private const int MePlayPlaylist = 17;
    private const int MeDeletePlaylist = 18;
    private const int MeDeletePlaylistFolder = 19;
    private const int MeRenamePlaylistFolder = 20;
    private const int MeEnqueuePlaylistNext = 21;
    private const int MeEnqueuePlaylistLast = 22;
    private const int MeRenamePlaylist = 23;
    private const int MeShowGenre = 24;
    private const int MeNewWebRadio = 25;
    private const int MeCustomize = 29;
    private const int MePlay = 30;
    private const int MePlayNext = 31;
    private const int MePlayLast = 32;
    private const int MeOpenPlaylistInNewWindow = 33;
    private const int MeSimilarArtists = 34;
    private const int MeSimilarAlbums = 35;
    /// <summary>
    /// The Mc codes 36 to 47 are used by the My Computer branch menus and follow straight after
    /// MeSimilarAlbums.
    /// </summary>
    private const int McNewFolder = 36;
    private const int McRenameFolder = 37;
    private const int McRemoveFolder = 38;
    private const int McCopyFolder = 39;
    private const int McMoveFolder = 40;
    private const int McBrowseInMe = 41;
    private const int McExplore = 42;
    private const int McAddToLibrary = 43;
    private const int McUpdateFolder = 44;
    private const int McProperties = 45;
    private const int McAddToFavourites = 46;
    private const int McRemoveFromFavourites = 47;
    private const int MeScanRecursive = 51;

    #region Artists, labels, albums

    /// <summary>
    /// The artist menu: picture and edit entries, then the browse entries and the multi-select
    /// entries when asked for. Tags are the Eum codes as ints.
    /// </summary>
    public static void BuildArtistsMenu(RadContextMenu menu, RadRoutedEventHandler click, bool showBrowseItems = false, bool showSelectItems = false)
    {
        // Every builder starts with this null check and then does nothing at all, so no partial
        // menu is left; passing no menu is not treated as an error.
        if (menu == null)
        {
            return;
        }

        // Clearing first is what lets the same menu be rebuilt on every opening; without it, each
        // opening would append another copy of every entry.
        menu.Items.Clear();
        AddItem(menu.Items, "ChangePicture", (int)Eum.ArtistChangePicture, click);
        AddItem(menu.Items, "ViewOriginal", (int)Eum.ArtistViewOriginal, click);
        AddItem(menu.Items, "EditArtist", (int)Eum.ArtistEdit, click);
        AddItem(menu.Items, "DownloadPicture", (int)Eum.ArtistDownloadImage, click);
        AddItem(menu.Items, "ClearPicture", (int)Eum.ArtistDeleteImage, click);
        // Rename uses EditRename rather than an Artist-prefixed code, and the label menu reuses
        // it, so the handler receives the same int from both menus.
        AddItem(menu.Items, "Rename", (int)Eum.EditRename, click);
        AddItem(menu.Items, "PastePicture", (int)Eum.PasteImage, click);

        // The browse block brings its own separator, so when both flags are false the menu ends on
        // PastePicture with no trailing separator.
        if (showBrowseItems)
        {
            menu.Items.Add(new RadMenuSeparatorItem());
            AddItem(menu.Items, "BrowseArtistInMusicExplorer", (int)Eum.BrowseMusicExplorer, click);
            AddItem(menu.Items, "BrowseArtistInArtistView", (int)Eum.BrowseArtistView, click);
            AddItem(menu.Items, "BrowseArtistInSearch", (int)Eum.BrowseSearch, click);
        }

        if (showSelectItems)
        {
            menu.Items.Add(new RadMenuSeparatorItem());
            var toggle = AddItem(menu.Items, "ToggleMultiSelectMenu", (int)Eum.ToggleMultiSelect, click);
            // The check mark is copied from HeliumGlobal.Instance.MultiSelectArtists at build
            // time. It is not bound, so a change shows only the next time the menu is rebuilt.
            toggle.IsChecked = HeliumGlobal.Instance.MultiSelectArtists;
            AddItem(menu.Items, "SelectAll", (int)Eum.SelectAll, click);
            AddItem(menu.Items, "SelectNone", (int)Eum.SelectNone, click);
        }
    }

    /// <summary>
    /// The label menu: the artist menu's picture and edit codes, and browsing the label.
    /// </summary>
    public static void BuildLabelsMenu(RadContextMenu menu, RadRoutedEventHandler click)
    {
        if (menu == null)
        {
            return;
        }

        menu.Items.Clear();
        // The label entries carry the artist codes: EditLabel sends ArtistEdit and
        // BrowseLabelInLabelView sends BrowseArtistView. The handler passed here therefore has to
        // read them as label commands by itself, because the int alone does not say so.
        AddItem(menu.Items, "ChangePicture", (int)Eum.ArtistChangePicture, click);
        AddItem(menu.Items, "ViewOriginal", (int)Eum.ArtistViewOriginal, click);
        AddItem(menu.Items, "EditLabel", (int)Eum.ArtistEdit, click);
        AddItem(menu.Items, "DownloadPicture", (int)Eum.ArtistDownloadImage, click);
        AddItem(menu.Items, "ClearPicture", (int)Eum.ArtistDeleteImage, click);
        AddItem(menu.Items, "Rename", (int)Eum.EditRename, click);
        // Unlike the artist menu, the browse entries are always present here, and there are no
        // paste or multi-select entries.
        menu.Items.Add(new RadMenuSeparatorItem());
        AddItem(menu.Items, "BrowseLabelInMusicExplorer", (int)Eum.BrowseMusicExplorer, click);
        AddItem(menu.Items, "BrowseLabelInLabelView", (int)Eum.BrowseArtistView, click);
    }

    /// <summary>
    /// The album menu of the album tiles and lists. The delete entry follows the delete command's
    /// CanExecute; the review entry is there only with a review command. Collections (Premium),
    /// release types and scripts are submenus whose items carry their argument objects.
    /// </summary>
    public static void BuildAlbumsMenu(RadContextMenu menu, ICommand deleteCommand, RadRoutedEventHandler click, int albumId, ICommand editReviewCommand, bool showPictureItems = true, bool disableSelectMenu = false, bool displayBrowseSelected = false)
    {
        if (menu == null)
        {
            return;
        }

        menu.Items.Clear();
        AddItem(menu.Items, "EnqueueNext", AlbumEnqueueNext, click);
        AddItem(menu.Items, "EnqueueLast", AlbumEnqueueLast, click);
        AddItem(menu.Items, "AddToPlaylist", AlbumAddToPlaylist, click);
        menu.Items.Add(new RadMenuSeparatorItem());
        AddItem(menu.Items, "EditTags", AlbumAte, click);
        AddItem(menu.Items, "Rename", AlbumRename, click);
        // editReviewCommand is only tested for null. The entry it adds is wired to the click
        // handler with AlbumEditReview and never calls the command.
        if (editReviewCommand != null)
        {
            AddItem(menu.Items, "EditAlbumReview", AlbumEditReview, click);
        }

        // CanExecute is asked once, while the menu is built, with albumId boxed as its parameter;
        // a null command leaves the entry disabled. The entry still reports through the click
        // handler and does not run deleteCommand.
        var deleteItem = AddItem(menu.Items, "Delete", AlbumDelete, click);
        deleteItem.IsEnabled = deleteCommand != null && deleteCommand.CanExecute(albumId);

        // When showPictureItems is false, the separator and all six picture entries are dropped,
        // so Delete is followed directly by the separator of the Explore block.
        if (showPictureItems)
        {
            menu.Items.Add(new RadMenuSeparatorItem());
            AddItem(menu.Items, "ChangePicture", AlbumChangePicture, click);
            AddItem(menu.Items, "ViewOriginal", AlbumViewOriginal, click);
            AddItem(menu.Items, "DownloadPicture", AlbumDownloadPicture, click);
            AddItem(menu.Items, "ClearPicture", AlbumClearPicture, click);
            AddItem(menu.Items, "SaveAlbumPictureToTags", AlbumSavePictureToTags, click);
            AddItem(menu.Items, "LoadAlbumPictureFromTags", AlbumLoadPictureFromTags, click);
        }

        menu.Items.Add(new RadMenuSeparatorItem());
        AddItem(menu.Items, "Explore", AlbumOpenInExplorer, click);
        AddItem(menu.Items, "BrowseFolderInMe", AlbumBrowseFolderInMe, click);
        AddItem(menu.Items, "FileSyncMenu", AlbumFileSync, click);
        AddItem(menu.Items, "AssignToVolume", AlbumAssignToVolume, click);
        AddItem(menu.Items, "ClearAssignedVolumes", AlbumResetVolume, click);
        // BrowseSelectedAlbums is added only when displayBrowseSelected is set, and it comes after
        // the volume entries.
        if (displayBrowseSelected)
        {
            AddItem(menu.Items, "BrowseSelectedAlbums", AlbumBrowseSelected, click);
        }

        // Album collections: the new-collection entry, then one checked entry per collection the
        // album is in. Without Premium the submenu says so and holds nothing.
        var collections = new RadMenuItem { Header = TranslationHelper.GetString("AlbumCollections") };
        // The Premium check is read on every build, so a change of edition shows up at the next
        // opening.
        if (GeneralAppHelpers.IsPremiumVersion)
        {
            AddItem(collections.Items, "NewCollection", AlbumNewCollection, click);
            collections.Items.Add(new RadMenuSeparatorItem());
            var albumViewBusiness = ServiceLocator.Instance.AlbumViewBusiness;
            foreach (var collection in albumViewBusiness.AlbumCollectionItems)
            {
                // For each collection, AlbumIsContainedInCollection is asked about this albumId.
                // The answer sets both the check mark and IsSet in the tag, so the handler
                // receives the membership as it was when the menu opened.
                var isSet = albumViewBusiness.AlbumIsContainedInCollection(albumId, collection.Id);
                var item = new RadMenuItem
                {
                    Header = collection.DisplayName,
                    IsChecked = isSet,
                    Tag = new AlbumCollectionArgs { AlbumId = albumId, CollectionId = collection.Id, IsSet = isSet }
                };
                // These generated entries share the click handler with the coded entries; the
                // handler can tell them apart by the AlbumCollectionArgs type of Tag instead of an
                // int.
                item.Click += click;
                collections.Items.Add(item);
            }
        }
        else
        {
            // The submenu is disabled but still added, so it stays visible without Premium.
            collections.IsEnabled = false;
        }
        menu.Items.Add(collections);

        // The release type entries are built from
        // ContentDataSources.Instance.ReleaseTypeCollection at each opening. An empty collection
        // leaves an enabled submenu with no children.
        var releaseTypes = new RadMenuItem { Header = TranslationHelper.GetString("SetReleaseType") };
        foreach (var releaseType in ContentDataSources.Instance.ReleaseTypeCollection)
        {
            var item = new RadMenuItem
            {
                Header = releaseType.DisplayName,
                Tag = new AteReltypeItem { AlbumId = albumId, ReleaseType = releaseType.ReleaseType }
            };
            item.Click += click;
            releaseTypes.Items.Add(item);
        }
        menu.Items.Add(releaseTypes);

        var scripts = new RadMenuItem { Header = TranslationHelper.GetString("Scripts") };
        // Scripts are rescanned from TalrofenHelpers.AppScriptsFolder at every opening. The
        // factory passed to AddScriptItems puts albumId into each ScriptExecArgs, which
        // BuildScriptsMenu does not do, so only scripts started from this menu carry the album.
        AddScriptItems(ContextMenuBuilder.ScanScriptTree(TalrofenHelpers.AppScriptsFolder), scripts, script =>
        {
            var item = new RadMenuItem { Header = script.Header, Tag = new ScriptExecArgs { Filename = script.Filename, Id = albumId } };
            item.Click += click;
            return item;
        });
        menu.Items.Add(scripts);

        // The multi-select block always comes last, after the three submenus.
        menu.Items.Add(new RadMenuSeparatorItem());
        var toggle = AddItem(menu.Items, "ToggleMultiSelectMenu", AlbumToggleMultiSelect, click);
        toggle.IsChecked = HeliumGlobal.Instance.MultiSelectAlbums;
        AddItem(menu.Items, "SelectAll", AlbumSelectAll, click);
        AddItem(menu.Items, "SelectNone", AlbumSelectNone, click);
        // Only top-level items are scanned, so submenu entries are never touched, and OfType skips
        // the separators. Collection and script entries have non-int tags and fail the pattern.
        // With disableSelectMenu true, the entries tagged 15 to 17 are greyed while the toggle's
        // check mark still shows the global state; tag 14 or 21 falls outside the range and stays
        // enabled.
        foreach (var item in menu.Items.OfType<RadMenuItem>().Where(x => x.Tag is int tag && tag >= AlbumToggleMultiSelect && tag <= AlbumSelectNone))
        {
            item.IsEnabled = !disableSelectMenu;
        }
    }

    /// <summary>
    /// The picture menu of an album in the picture downloader; tags are ImageContextMenuActions.
    /// </summary>
    public static void BuildAlbumDownloadMenu(RadContextMenu menu, RadRoutedEventHandler click)
    {
        if (menu == null)
        {
            return;
        }

        menu.Items.Clear();
        // Unlike the other menus, these tags are the ImageContextMenuActions values passed as they
        // are, with no int cast, so the handler must compare against those values rather than
        // ints.
        AddItem(menu.Items, "Download", ImageContextMenuActions.Download, click);
        AddItem(menu.Items, "Find", ImageContextMenuActions.Find, click);
        AddItem(menu.Items, "PastePicture", ImageContextMenuActions.Clipboard, click);
        AddItem(menu.Items, "Reset", ImageContextMenuActions.Reset, click);
    }

    #endregion

    #region Playlists

    /// <summary>
    /// The cog menu of the playlists page (playlists tab); tags are CogMenuItems as ints.
    /// </summary>
    public static void BuildActionPlsMenu(RadContextMenu menu, RadRoutedEventHandler click)
    {
        if (menu == null)
        {
            return;
        }

        menu.Items.Clear();
        // The CogMenuItems values are cast to int before boxing, so the handler reads an int from
        // Tag here.
        AddItem(menu.Items, "NewPlaylist", (int)CogMenuItems.NewPlaylist, click);
        AddItem(menu.Items, "NewFolder", (int)CogMenuItems.NewPlaylistFolder, click);
        menu.Items.Add(new RadMenuSeparatorItem());
        AddItem(menu.Items, "ImportPlaylists", (int)CogMenuItems.ImportPlaylists, click);
        AddItem(menu.Items, "ExportPlaylists", (int)CogMenuItems.ExportPlaylists, click);
        AddItem(menu.Items, "ImportSpotify", (int)CogMenuItems.PullPlaylistFromSpotify, click);
    }

    /// <summary>
    /// The cog menu of the playlists page (smart playlists tab).
    /// </summary>
    public static void BuildActionSmpMenu(RadContextMenu menu, RadRoutedEventHandler click)
    {
        if (menu == null)
        {
            return;
        }

        menu.Items.Clear();
        // The smart playlists tab gets only these two entries; import, export and the pull from
        // Spotify exist only on the playlists tab.
        AddItem(menu.Items, "NewSmartPlaylist", (int)CogMenuItems.NewSmartPlaylist, click);
        AddItem(menu.Items, "NewFolder", (int)CogMenuItems.NewSmarPlstFolder, click);
    }

    #endregion

    #region Music Explorer

    /// <summary>
    /// A library folder node: file operations, tagging and playing its tracks. The clicked tree
    /// item is selected so the track list and the commands refer to its node.
    /// </summary>
    public static void BuildMeLibraryMenu(RadContextMenu menu, RadRoutedEventHandler click, RadTreeViewItem treeItem)
    {
        // StartMenu returns false only for a null menu. Otherwise the menu is already cleared and
        // treeItem selected before the first entry is added, so the selection is in place when a
        // click arrives.
        if (!StartMenu(menu, treeItem))
        {
            return;
        }

        // AddPlayItems contributes Play, EnqueueNext, EnqueueLast and a closing separator, so
        // EditTags opens the next group.
        AddPlayItems(menu, click);
        AddItem(menu.Items, "EditTags", MeEditTags, click);
        menu.Items.Add(new RadMenuSeparatorItem());
        AddItem(menu.Items, "CopyFolder", MeCopyFolder, click);
        AddItem(menu.Items, "MoveFolder", MeMoveFolder, click);
        AddItem(menu.Items, "RenameFolder", MeRenameFolder, click);
        AddItem(menu.Items, "RemoveFolder", MeRemoveFolder, click);
        AddItem(menu.Items, "UpdateFolder", MeUpdateFolder, click);
        AddItem(menu.Items, "FileSyncMenu", MeFileSync, click);
        menu.Items.Add(new RadMenuSeparatorItem());
        AddItem(menu.Items, "Explore", MeExploreFolder, click);
        AddItem(menu.Items, "RecurseScan", MeScanRecursive, click);
        AddItem(menu.Items, "Refresh", MeRefresh, click);
    }

    public static void BuildLibraryRootMenu(RadContextMenu menu, RadRoutedEventHandler click)
    {
        // No tree item is passed, so the current selection is left as it is; the root gets only
        // the scan and refresh entries.
        if (!StartMenu(menu, null))
        {
            return;
        }

        AddItem(menu.Items, "RecurseScan", MeScanRecursive, click);
        AddItem(menu.Items, "Refresh", MeRefresh, click);
    }

    /// <summary>
    /// Letter nodes (albums, artists, titles) only refresh.
    /// </summary>
    public static void BuildMEAlbumLetterMenu(RadContextMenu menu, RadRoutedEventHandler click)
    {
        // Letter nodes share the refresh-only menu, so changing BuildDefaultNoMeMenu changes them
        // too.
        BuildDefaultNoMeMenu(menu, click);
    }

    public static void BuildMEArtistMenu(RadContextMenu menu, RadRoutedEventHandler click, RadTreeViewItem treeItem)
    {
        if (!StartMenu(menu, treeItem))
        {
            return;
        }

        AddPlayItems(menu, click);
        AddItem(menu.Items, "EditTags", MeEditTags, click);
        menu.Items.Add(new RadMenuSeparatorItem());
        // The artist and album node menus differ only in this middle block. Details, similar items
        // and rename each have their own code per node kind: MeArtistDetails or MeAlbumDetails,
        // MeSimilarArtists or MeSimilarAlbums, and MeRenameArtist or MeRenameAlbum.
        AddItem(menu.Items, "BrowseArtistDetails", MeArtistDetails, click);
        AddItem(menu.Items, "SimilarArtists", MeSimilarArtists, click);
        AddItem(menu.Items, "Rename", MeRenameArtist, click);
        menu.Items.Add(new RadMenuSeparatorItem());
        AddItem(menu.Items, "Refresh", MeRefresh, click);
    }

    public static void BuildMEAlbumMenu(RadContextMenu menu, RadRoutedEventHandler click, RadTreeViewItem treeItem)
    {
        if (!StartMenu(menu, treeItem))
        {
            return;
        }

        AddPlayItems(menu, click);
        AddItem(menu.Items, "EditTags", MeEditTags, click);
        menu.Items.Add(new RadMenuSeparatorItem());
        AddItem(menu.Items, "BrowseAlbumDetails", MeAlbumDetails, click);
        AddItem(menu.Items, "SimilarReleases", MeSimilarAlbums, click);
        AddItem(menu.Items, "Rename", MeRenameAlbum, click);
        menu.Items.Add(new RadMenuSeparatorItem());
        AddItem(menu.Items, "Refresh", MeRefresh, click);
    }

    /// <summary>
    /// An artist of a relation graph: its details and similar artists.
    /// </summary>
    public static void BuildMERelationArtistMenu(RadContextMenu menu, RadRoutedEventHandler click)
    {
        // Relation graph artists pass no tree item, yet they send the same two codes as the
        // details block of the artist node, so the handler's code for those entries serves both
        // menus.
        if (!StartMenu(menu, null))
        {
            return;
        }

        AddItem(menu.Items, "BrowseArtistDetails", MeArtistDetails, click);
        AddItem(menu.Items, "SimilarArtists", MeSimilarArtists, click);
    }

    public static void BuildMeCollectionVolumeMenu(RadContextMenu menu, RadRoutedEventHandler click)
    {
        // The volume, collection and genre node menus start with the play entries, but their
        // builders pass no tree item and leave the tree selection unchanged.
        if (!StartMenu(menu, null))
        {
            return;
        }

        AddPlayItems(menu, click);
        AddItem(menu.Items, "ManageCollectionVolumes", MeManageVolumes, click);
        AddItem(menu.Items, "Refresh", MeRefresh, click);
    }

    public static void BuildMeAlbumCollectionMenu(RadContextMenu menu, RadRoutedEventHandler click)
    {
        if (!StartMenu(menu, null))
        {
            return;
        }

        AddPlayItems(menu, click);
        AddItem(menu.Items, "ManageAlbumCollections", MeManageCollections, click);
        AddItem(menu.Items, "Refresh", MeRefresh, click);
    }

    public static void BuildMePlsRootMenu(RadContextMenu menu, RadRoutedEventHandler click)
    {
        if (!StartMenu(menu, null))
        {
            return;
        }

        // The playlist root and playlist folder menus share the NewPlaylist and NewFolder codes;
        // only the folder menu adds rename and delete.
        AddItem(menu.Items, "NewPlaylist", MeNewPlaylist, click);
        AddItem(menu.Items, "NewFolder", MeNewPlaylistFolder, click);
        menu.Items.Add(new RadMenuSeparatorItem());
        AddItem(menu.Items, "Refresh", MeRefresh, click);
    }

    public static void BuildMeWebRadioRootMenu(RadContextMenu menu, RadRoutedEventHandler click)
    {
        if (!StartMenu(menu, null))
        {
            return;
        }

        AddItem(menu.Items, "NewWebRadioChannel", MeNewWebRadio, click);
        AddItem(menu.Items, "Refresh", MeRefresh, click);
    }

    public static void BuildMePlsFolderMenu(RadContextMenu menu, RadRoutedEventHandler click)
    {
        if (!StartMenu(menu, null))
        {
            return;
        }

        AddItem(menu.Items, "NewPlaylist", MeNewPlaylist, click);
        AddItem(menu.Items, "NewFolder", MeNewPlaylistFolder, click);
        menu.Items.Add(new RadMenuSeparatorItem());
        AddItem(menu.Items, "RenameFolder", MeRenamePlaylistFolder, click);
        AddItem(menu.Items, "DeletePlaylistFolder", MeDeletePlaylistFolder, click);
    }

    public static void BuildMePlsItemMenu(RadContextMenu menu, RadRoutedEventHandler click)
    {
        if (!StartMenu(menu, null))
        {
            return;
        }

        // Playing a playlist uses its own codes, MePlayPlaylist and the two MeEnqueuePlaylist
        // codes, not the MePlay codes from AddPlayItems, so the handler receives different ints
        // for a playlist than for a track node.
        AddItem(menu.Items, "Play", MePlayPlaylist, click);
        AddItem(menu.Items, "EnqueueNext", MeEnqueuePlaylistNext, click);
        AddItem(menu.Items, "EnqueueLast", MeEnqueuePlaylistLast, click);
        AddItem(menu.Items, "OpenInNewWindow", MeOpenPlaylistInNewWindow, click);
        menu.Items.Add(new RadMenuSeparatorItem());
        AddItem(menu.Items, "NewPlaylist", MeNewPlaylist, click);
        AddItem(menu.Items, "Rename", MeRenamePlaylist, click);
        AddItem(menu.Items, "DeletePlaylist", MeDeletePlaylist, click);
    }

    public static void BuildMeGenreItemMenu(RadContextMenu menu, RadRoutedEventHandler click)
    {
        if (!StartMenu(menu, null))
        {
            return;
        }

        AddPlayItems(menu, click);
        AddItem(menu.Items, "BrowseGenreInGenreView", MeShowGenre, click);
        AddItem(menu.Items, "Refresh", MeRefresh, click);
    }

    /// <summary>
    /// A folder of the computer's file system, shown in the explorer's My Computer branch.
    /// </summary>
    public static void BuildMyComputerTreeMenu(RadContextMenu menu, RadRoutedEventHandler click)
    {
        if (!StartMenu(menu, null))
        {
            return;
        }

        // Every entry of the My Computer menus uses an Mc code, except that none of them share the
        // Me play or refresh codes.
        AddItem(menu.Items, "AddToLibrary", McAddToLibrary, click);
        AddItem(menu.Items, "UpdateFolder", McUpdateFolder, click);
        AddItem(menu.Items, "BrowseInMe", McBrowseInMe, click);
        menu.Items.Add(new RadMenuSeparatorItem());
        AddItem(menu.Items, "NewFolder", McNewFolder, click);
        AddItem(menu.Items, "RenameFolder", McRenameFolder, click);
        AddItem(menu.Items, "CopyFolder", McCopyFolder, click);
        AddItem(menu.Items, "MoveFolder", McMoveFolder, click);
        AddItem(menu.Items, "RemoveFolder", McRemoveFolder, click);
        menu.Items.Add(new RadMenuSeparatorItem());
        AddItem(menu.Items, "AddToFavourites", McAddToFavourites, click);
        AddItem(menu.Items, "Explore", McExplore, click);
        AddItem(menu.Items, "Properties", McProperties, click);
    }

    /// <summary>
    /// A favourite or special folder of the My Computer branch: no renaming or moving.
    /// </summary>
    public static void BuildMyComputerSpecialTreeMenu(RadContextMenu menu, RadRoutedEventHandler click)
    {
        if (!StartMenu(menu, null))
        {
            return;
        }

        AddItem(menu.Items, "AddToLibrary", McAddToLibrary, click);
        AddItem(menu.Items, "BrowseInMe", McBrowseInMe, click);
        AddItem(menu.Items, "NewFolder", McNewFolder, click);
        menu.Items.Add(new RadMenuSeparatorItem());
        // The special menu swaps AddToFavourites for RemoveFromFavourites and leaves out the
        // update, rename, copy, move and remove entries.
        AddItem(menu.Items, "RemoveFromFavourites", McRemoveFromFavourites, click);
        AddItem(menu.Items, "Explore", McExplore, click);
        AddItem(menu.Items, "Properties", McProperties, click);
    }

    /// <summary>
    /// A root node the user may customise.
    /// </summary>
    public static void BuildDefaultMeItemMenu(RadContextMenu menu, RadRoutedEventHandler click)
    {
        if (!StartMenu(menu, null))
        {
            return;
        }

        AddItem(menu.Items, "Customize", MeCustomize, click);
        AddItem(menu.Items, "Refresh", MeRefresh, click);
    }

    /// <summary>
    /// Any other node: refresh only.
    /// </summary>
    public static void BuildDefaultNoMeMenu(RadContextMenu menu, RadRoutedEventHandler click)
    {
        if (!StartMenu(menu, null))
        {
            return;
        }

        AddItem(menu.Items, "Refresh", MeRefresh, click);
    }

    #endregion

    #region Main window and toolbar menus

    /// <summary>
    /// The toolbar's Browse and search drop-down: the selected artist and album in Music
    /// Explorer, in their view and in the search. Tags are BsItemTags as ints.
    /// </summary>
    public static (RadMenuItem, RadMenuItem, RadMenuItem, RadMenuItem, RadMenuItem, RadMenuItem) GetBrowseAndSearchItems(RadRoutedEventHandler click)
    {
        // The six items are created with the click handler attached but added to no collection;
        // the caller places them. The tuple order is the artist in Music Explorer, in the artist
        // view and in search, then the same three for the album.
        return (CreateItem("BrowseArtistInMusicExplorer", (int)BsItemTags.ArtistInMusicExplorer, click),
            CreateItem("BrowseArtistInArtistView", (int)BsItemTags.ArtistInArtistView, click),
            CreateItem("BrowseArtistInSearch", (int)BsItemTags.ArtistInSearch, click),
            CreateItem("BrowseAlbumInMusicExplorer", (int)BsItemTags.AlbumInMusicExplorer, click),
            CreateItem("BrowseAlbumInAlbumView", (int)BsItemTags.AlbumInAlbumView, click),
            CreateItem("BrowseAlbumInSearch", (int)BsItemTags.AlbumInSearch, click));
    }

    /// <summary>
    /// The main menu's tag downloader entry: Discogs, MusicBrainz and every enabled downloader
    /// script, each opening the tag downloader for the active view's selected files, then an entry
    /// that reloads the scripts (handled by the caller).
    /// </summary>
    public static void BuildTagDownloaderMenu(RadMenuItem root, RadRoutedEventHandler refreshClick, MainVm vm)
    {
        if (root == null)
        {
            return;
        }

        root.Items.Clear();
        // The two fixed sources pass string.Empty as the downloader file; only the script entries
        // name one.
        root.Items.Add(CreateTagDownloaderItem("Discogs", TagDownloaderSource.Discogs, string.Empty, vm));
        root.Items.Add(CreateTagDownloaderItem("MusicBrainz", TagDownloaderSource.MusicBrainz, string.Empty, vm));

        // Each script pair supplies its Value as the header and its Key as the downloader file
        // passed on click.
        var scripts = ServiceLocator.Instance.Resolve<ITagDownloaderEngine>().GetAllScripts(ScriptType.ScriptTypeTagDownloader, true);
        // The separator is added only when scripts exist, so with none the fixed sources are
        // followed by a single separator before Refresh rather than two.
        if (scripts.Count > 0)
        {
            root.Items.Add(new RadMenuSeparatorItem());
            foreach (var script in scripts)
            {
                root.Items.Add(CreateTagDownloaderItem(script.Value, TagDownloaderSource.External, script.Key, vm));
            }
        }

        root.Items.Add(new RadMenuSeparatorItem());
        // Refresh is the only entry that goes to refreshClick; every other entry here runs its own
        // handler made by CreateTagDownloaderItem.
        var refresh = new RadMenuItem { Header = TranslationHelper.GetString("Refresh") };
        refresh.Click += refreshClick;
        root.Items.Add(refresh);
    }

    /// <summary>
    /// The main menu's general plug-ins: one entry per loaded plug-in, tagged with its index in
    /// the engine's list (what GeneralPluginHelper.StartGeneralPluginByIndex takes).
    /// </summary>
    public static void BuildGeneralPluginsMenu(RadMenuItem root, RadRoutedEventHandler click)
    {
        if (root == null)
        {
            return;
        }

        root.Items.Clear();
        // Tag holds the position i in the resolved list, so entry 0 is the first plug-in. If the
        // engine's list changes order, the tags stay as they were until the menu is rebuilt.
        var plugins = ServiceLocator.Instance.Resolve<IImGeneralPluginEngine>().AvailablePlugins;
        for (var i = 0; i < plugins.Count; i++)
        {
            var item = new RadMenuItem { Header = plugins[i].PluginName, Tag = i };
            item.Click += click;
            root.Items.Add(item);
        }

        // With no plug-ins the root is disabled rather than hidden, and a later build enables it
        // again once the list is non-empty.
        root.IsEnabled = plugins.Count > 0;
    }

    /// <summary>
    /// Fills a release type submenu: one entry per release type, its command getting the release
    /// type as a boxed int.
    /// </summary>
    public static void BuildReleaseTypeMenu(RadMenuItem root, ICommand command)
    {
        if (root == null)
        {
            return;
        }

        root.Items.Clear();
        foreach (var releaseType in ContentDataSources.Instance.ReleaseTypeCollection)
        {
            // These entries have no click handler and no Tag; the command receives the release
            // type through CommandParameter.
            root.Items.Add(new RadMenuItem
            {
                Header = releaseType.DisplayName,
                Command = command,
                CommandParameter = releaseType.ReleaseType
            });
        }
    }

    /// <summary>
    /// Fills a scripts submenu from the scripts folder (subfolders as submenus); each script runs
    /// through the command with its ScriptExecArgs.
    /// </summary>
    public static void BuildScriptsMenu(RadMenuItem root, ICommand command)
    {
        if (root == null)
        {
            return;
        }

        root.Items.Clear();
        // Unlike the scripts in the album menu, these ScriptExecArgs set only Filename; Id is left
        // unset.
        AddScriptItems(ContextMenuBuilder.ScanScriptTree(TalrofenHelpers.AppScriptsFolder), root, script => new RadMenuItem
        {
            Header = script.Header,
            Command = command,
            CommandParameter = new ScriptExecArgs { Filename = script.Filename }
        });
    }

    /// <summary>
    /// Fills an external applications submenu from the configured applications. Without a click
    /// action an application runs on the main window's selected files.
    /// </summary>
    public static void BuildExternalAppsMenu(RadMenuItem root, Action<ExternalApplication> onClick = null)
    {
        if (root == null)
        {
            return;
        }

        root.Items.Clear();
        // A null list is replaced by an empty one, so the loop runs zero times and the root ends
        // up disabled.
        var applications = ServiceLocator.Instance.ExternalApplicationsService.ExternalApplications ?? new List<ExternalApplication>();
        foreach (var app in applications)
        {
            var item = new RadMenuItem { Header = app.Description, Tag = app };
            // Each iteration of the foreach has its own app variable, so every item's lambda runs
            // its own application. onClick is checked at click time, and without it
            // StartApplicationHook is called. Tag also holds app, but the lambda does not read it.
            item.Click += (_, _) =>
            {
                if (onClick != null)
                {
                    onClick(app);
                }
                else
                {
                    GeneralAppHelpers.StartApplicationHook(app);
                }
            };
            root.Items.Add(item);
        }

        root.IsEnabled = applications.Count > 0;
    }

    #endregion

    #region Shaders

    /// <summary>
    /// The subfolders and visualisation shaders (json items with the VisItem id) of a folder.
    /// </summary>
    public static List<ShaderContainer> GetShadersInFolder(string folder)
    {
        return GetShaderItemsInFolder(folder, ShaderHelper.VisItemId);
    }

    /// <summary>
    /// The subfolders and shader slides (json items with the SlideItem id) of a folder.
    /// </summary>
    public static List<ShaderContainer> GetShaderSlidesInFolder(string folder)
    {
        return GetShaderItemsInFolder(folder, ShaderHelper.SlideItemId);
    }

    private static List<ShaderContainer> GetShaderItemsInFolder(string folder, string itemId)
    {
        var result = new List<ShaderContainer>();
        // A missing folder yields an empty list instead of an exception from the directory
        // listing.
        if (!Directory.Exists(folder))
        {
            return result;
        }

        // Subfolders come first, each listed whatever it contains, followed by the matching files;
        // within each group the order is whatever the file system listing returns.
        foreach (var directory in Directory.GetDirectories(folder))
        {
            result.Add(new ShaderContainer { IsDirectory = true, DisplayName = Path.GetFileName(directory), FullPath = directory });
        }

        foreach (var filename in Directory.GetFiles(folder, "*.json"))
        {
            // A file that cannot be read or parsed is left out, as in AvailableShaders.Refresh.
            try
            {
                // Both kinds of file are parsed as VisItem and told apart only by Id:
                // GetShadersInFolder asks for VisItemId and GetShaderSlidesInFolder for
                // SlideItemId, so the same folder yields different files for each. A file holding
                // the JSON literal null deserialises to null and is skipped by the check below.
                var item = JsonSerializer.Deserialize<VisItem>(File.ReadAllText(filename));
                if (item != null && item.Id == itemId)
                {
                    // Metadata keeps the parsed VisItem, so callers need not read the file again;
                    // FullPath is the path of the file itself.
                    result.Add(new ShaderContainer { IsDirectory = false, DisplayName = item.Title, Metadata = item, FullPath = filename });
                }
            }
            catch
            {
            }
        }

        return result;
    }

    #endregion

    #region Helpers

    private static RadMenuItem CreateItem(string translationKey, object tag, RadRoutedEventHandler click)
    {
        // The header is translated when the item is created, so a language change shows only after
        // the next rebuild. An int tag is boxed into the object Tag.
        var item = new RadMenuItem { Header = TranslationHelper.GetString(translationKey), Tag = tag };
        item.Click += click;
        return item;
    }

    /// <summary>
    /// Both RadContextMenu.Items and RadMenuItem.Items are passed here as WPF ItemCollections,
    /// which lets one helper fill top-level menus and submenus alike. The item is returned so
    /// callers can set IsChecked or IsEnabled after adding it.
    /// </summary>
    private static RadMenuItem AddItem(System.Windows.Controls.ItemCollection items, string translationKey, object tag, RadRoutedEventHandler click)
    {
        var item = CreateItem(translationKey, tag, click);
        items.Add(item);
        return item;
    }

    private static void AddPlayItems(RadContextMenu menu, RadRoutedEventHandler click)
    {
        // These three use MePlay, MePlayNext and MePlayLast; the trailing separator makes every
        // caller's next entry start a new group.
        AddItem(menu.Items, "Play", MePlay, click);
        AddItem(menu.Items, "EnqueueNext", MePlayNext, click);
        AddItem(menu.Items, "EnqueueLast", MePlayLast, click);
        menu.Items.Add(new RadMenuSeparatorItem());
    }

    /// <summary>
    /// Clears the menu for a rebuild and selects the clicked tree item, if one is given.
    /// </summary>
    private static bool StartMenu(RadContextMenu menu, RadTreeViewItem treeItem)
    {
        if (menu == null)
        {
            return false;
        }

        // Clearing happens before the tree item is selected, and a false return means neither step
        // has run.
        menu.Items.Clear();
        if (treeItem != null)
        {
            // The selection is only ever set here, never cleared, so a null treeItem leaves the
            // previous selection in place.
            treeItem.IsSelected = true;
        }

        return true;
    }

    private static void AddScriptItems(IList<ContextMenuBuilder.ScriptsItem> tree, RadMenuItem parent, Func<ContextMenuBuilder.ScriptsItem, RadMenuItem> createScriptItem)
    {
        // The tree is walked depth-first in its own order. A folder becomes a plain submenu with
        // no Tag or click handler and is filled recursively, so an empty folder shows as an empty
        // submenu; only leaves go through createScriptItem. For example, folder A holding script
        // x, followed by script y, gives a submenu A containing x, then y at the parent's level.
        foreach (var script in tree)
        {
            if (script.IsFolder)
            {
                var folderItem = new RadMenuItem { Header = script.Header };
                parent.Items.Add(folderItem);
                AddScriptItems(script.Children, folderItem, createScriptItem);
            }
            else
            {
                parent.Items.Add(createScriptItem(script));
            }
        }
    }

    private static RadMenuItem CreateTagDownloaderItem(string header, TagDownloaderSource source, string downloaderFile, MainVm vm)
    {
        var item = new RadMenuItem { Header = header };
        // The lambda awaits SelectedFilesAsync when the item is clicked, so the files are those
        // selected at click time, not at build time, while source and downloaderFile are fixed
        // when the item is made. No Tag is set, so a Tag-based handler cannot see these items.
        item.Click += async (_, _) =>
        {
            TagDownloaderWindow.InvokeTagDownloader(await vm.SelectedFilesAsync(), source, downloaderFile);
        };
        return item;
    }

    #endregion
}
