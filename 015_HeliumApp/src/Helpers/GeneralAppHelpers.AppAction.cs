/*
 * Dispatches an album context-menu action, chosen by its numeric index, to the matching operation
 * for one album. Most indexes look up a RelayCommand in the caller-supplied dictionary under that
 * same index and execute it with the album id as its parameter. Other indexes await helper methods
 * that take the album id or the album read from HeliumAlbumCache. Many branches first call
 * UnlockPartymode and act only when it returns true. An index matching no case label leaves the
 * switch with nothing done.
 */
using Helium.App.Features.ContextMenuDesigner;
using Helium.App.Infrastructure.Commands;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace Helium.App.Helpers
{
    public static partial class GeneralAppHelpers
    {
        /// <summary>
        /// The commands dictionary is keyed by the same number passed in commandIndex, so a menu
        /// entry and its command must share one index. albumId is both the command parameter and
        /// the key for album lookups. Branches that only execute a command await nothing in this
        /// method.
        /// </summary>
        public static async Task HandleAppAction(int albumId, int commandIndex, Dictionary<int, RelayCommand> commands)
        {
            // The case labels skip some numbers, and one label is the named constant
            // AlbumMenuOpenInExplorer. With no default branch, an unknown index is ignored
            // silently.
            switch (commandIndex)
            {
                case 0:
                    // In the gated pattern the command runs only when UnlockPartymode returns
                    // true; on false the branch breaks without acting. The null-conditional call
                    // also skips execution when CommandFromDict yields null.
                    if (UnlockPartymode())
                    {
                        CommandFromDict(commandIndex, commands)?.Execute(albumId);
                    }
                    break;
                case 1:
                    // Ungated cases such as 1, 4, 9, 15 to 17 and 23 run their command without the
                    // UnlockPartymode check.
                    CommandFromDict(commandIndex, commands)?.Execute(albumId);
                    break;
                case 2:
                    if (UnlockPartymode())
                    {
                        CommandFromDict(commandIndex, commands)?.Execute(albumId);
                    }
                    break;
                case 3:
                    if (UnlockPartymode())
                    {
                        CommandFromDict(commandIndex, commands)?.Execute(albumId);
                    }
                    break;
                case 4:
                    CommandFromDict(commandIndex, commands)?.Execute(albumId);
                    break;
                case 5:
                    if (UnlockPartymode())
                    {
                        CommandFromDict(commandIndex, commands)?.Execute(albumId);
                    }
                    break;
                case AlbumMenuOpenInExplorer:
                    // Fetches the album through AlbumViewBusiness rather than the cache and keeps
                    // only the first result. An empty result gives null.
                    var album = (await AlbumViewBusiness.GetSpecificAlbum(albumId)).FirstOrDefault();

                    // When no album is found, no explorer window opens and the case ends quietly.
                    if (album != null)
                    {
                        OpenWindowsExplorer(album.AlbumPath, true);
                    }

                    break;
                case 7:
                    if (UnlockPartymode())
                    {
                        CommandFromDict(commandIndex, commands)?.Execute(albumId);
                    }
                    break;
                case 8:
                    if (UnlockPartymode())
                    {
                        CommandFromDict(commandIndex, commands)?.Execute(albumId);
                    }
                    break;
                case 9:
                    CommandFromDict(commandIndex, commands)?.Execute(albumId);
                    break;
                case 10:
                    if (UnlockPartymode())
                    {
                        CommandFromDict(commandIndex, commands)?.Execute(albumId);
                    }
                    break;
                case 11:
                    if (UnlockPartymode())
                    {
                        CommandFromDict(commandIndex, commands)?.Execute(albumId);
                    }
                    break;
                case 12:
                    if (UnlockPartymode())
                    {
                        CommandFromDict(commandIndex, commands)?.Execute(albumId);
                    }
                    break;
                case 13:
                    if (UnlockPartymode())
                    {
                        CommandFromDict(commandIndex, commands)?.Execute(albumId);
                    }
                    break;
                case 14:
                    // This is the only case that wraps its work in a try with an empty catch. Any
                    // exception thrown by UnlockPartymode, the lookup or the command is discarded,
                    // and the method completes normally.
                    try
                    {
                        if (UnlockPartymode())
                        {
                            CommandFromDict(commandIndex, commands)?.Execute(albumId);
                        }
                    }
                    catch
                    {
                    }
                    break;
                case 15:
                    CommandFromDict(commandIndex, commands)?.Execute(albumId);
                    break;
                case 16:
                    CommandFromDict(commandIndex, commands)?.Execute(albumId);
                    break;
                case 17:
                    CommandFromDict(commandIndex, commands)?.Execute(albumId);
                    break;
                case 18:
                    if (UnlockPartymode())
                    {
                        CommandFromDict(commandIndex, commands)?.Execute(albumId);
                    }
                    break;
                case 19:
                    if (UnlockPartymode())
                    {
                        CommandFromDict(commandIndex, commands)?.Execute(albumId);
                    }
                    break;
                case 20:
                    if (UnlockPartymode())
                    {
                        CommandFromDict(commandIndex, commands)?.Execute(albumId);
                    }
                    break;
                case 21:
                    if (UnlockPartymode())
                    {
                        CommandFromDict(commandIndex, commands)?.Execute(albumId);
                    }
                    break;
                case 23:
                    CommandFromDict(commandIndex, commands)?.Execute(albumId);
                    break;
                case 24:
                    if (UnlockPartymode())
                    {
                        // Reads the album from HeliumAlbumCache to get its current
                        // ArtistSortOrder, which ChangeSortOrderAsync receives along with the id.
                        var currentAlbum = HeliumAlbumCache.GetById(albumId);

                        // A cache miss skips the sort-order change.
                        if (currentAlbum != null)
                        {
                            await ChangeSortOrderAsync(currentAlbum.ArtistSortOrder, albumId);
                        }
                    }
                    break;
                case 25:
                    if (UnlockPartymode())
                    {
                        // Cases 25 and 26 pass only the album id to their async helpers and are
                        // gated like the command cases.
                        await ChangeAlbumArtistAsync(albumId);
                    }
                    break;
                case 26:
                    if (UnlockPartymode())
                    {
                        await AddAlbumToDefaultPlaylistAsync(albumId);
                    }
                    break;
                case 27:
                    // Pasting an album image is neither gated nor awaited, and it does not use the
                    // commands dictionary.
                    PerformPasteAlbumImage(albumId);
                    break;
                case 29:
                    // Cases 29 through 42 each hand the cached album to a browse helper for
                    // artist, album, genre, year, label or folder. Unlike case 24, this method
                    // passes the cache result on as is, with no null check.
                    await BrowseArtistInMusicExplorer(HeliumAlbumCache.GetById(albumId));
                    break;
                case 30:
                    await BrowseArtistInArtistView(HeliumAlbumCache.GetById(albumId));
                    break;
                case 31:
                    await BrowseArtistInSearch(HeliumAlbumCache.GetById(albumId));
                    break;
                case 32:
                    await BrowseAlbumInMusicExplorer(HeliumAlbumCache.GetById(albumId));
                    break;
                case 33:
                    await BrowseAlbumInAlbumView(HeliumAlbumCache.GetById(albumId));
                    break;
                case 34:
                    await BrowseAlbumInSearch(HeliumAlbumCache.GetById(albumId));
                    break;
                case 35:
                    await BrowseGenreInMusicExplorer(HeliumAlbumCache.GetById(albumId));
                    break;
                case 36:
                    await BrowseGenreInGenreView(HeliumAlbumCache.GetById(albumId));
                    break;
                case 37:
                    await BrowseYearInMusicExplorer(HeliumAlbumCache.GetById(albumId));
                    break;
                case 38:
                    await BrowseYearInYearView(HeliumAlbumCache.GetById(albumId));
                    break;
                case 39:
                    await BrowseLabelInMusicExplorer(HeliumAlbumCache.GetById(albumId));
                    break;
                case 40:
                    await BrowseLabelInLabelView(HeliumAlbumCache.GetById(albumId));
                    break;
                case 41:
                    await BrowseFolderInMusicExplorer(HeliumAlbumCache.GetById(albumId));
                    break;
                case 42:
                    await BrowseFolderInWindowsExplorer(HeliumAlbumCache.GetById(albumId));
                    break;
                case 43:
                    if (UnlockPartymode())
                    {
                        CommandFromDict(commandIndex, commands)?.Execute(albumId);
                    }
                    break;
                case 45:
                    // Opens the context-menu builder for the album-view menu type. This case uses
                    // neither albumId nor commands.
                    ContextMenuBuilderUserControl.ShowContextMenuBuilderDialog(ContextMenuTypes.AlbumView);
                    break;
            }
        }
    }
}
