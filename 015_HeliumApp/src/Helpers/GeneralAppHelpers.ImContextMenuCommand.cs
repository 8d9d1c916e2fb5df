/*
 * Runs the album context-menu action picked by an integer index for one album id. Most indices
 * look up a RelayCommand in the supplied dictionary under that same index and execute it with the
 * album id. Other indices call helpers directly: album edits, paste, browse navigation, opening a
 * folder, or the menu designer dialog. Many branches call UnlockPartymode first and return without
 * acting when it yields false. An index that matches no case does nothing.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using Helium.App.Features.ContextMenuDesigner;
using Helium.App.Infrastructure.Commands;

namespace Helium.App.Helpers
{
    public static partial class GeneralAppHelpers
    {
        /// <summary>
        /// The commands dictionary must be keyed by the same numbers the switch uses, because each
        /// command branch passes commandIndex itself as the lookup key. albumId becomes the command
        /// parameter. The returned task completes only after any awaited helper in the chosen
        /// branch has finished.
        /// </summary>
        public static async Task ExecuteImContextMenuCommand(int commandIndex, Dictionary<int, RelayCommand> commands, int albumId)
        {
            switch (commandIndex)
            {
                case 0:
                    // The unlock check runs before the lookup, so a false result means the command
                    // is never fetched or executed. The null-conditional call means a null lookup
                    // result silently runs nothing.
                    if (UnlockPartymode() == false) return;
                    CommandFromDict(commandIndex, commands)?.Execute(albumId); break;

                case 1:
                    // Unguarded branches like this one run their command without calling
                    // UnlockPartymode.
                    CommandFromDict(commandIndex, commands)?.Execute(albumId); break;

                case 2:
                    if (UnlockPartymode() == false) return;
                    CommandFromDict(commandIndex, commands)?.Execute(albumId); break;

                case 3:
                    if (UnlockPartymode() == false) return;
                    CommandFromDict(commandIndex, commands)?.Execute(albumId); break;

                case 4:
                    CommandFromDict(commandIndex, commands)?.Execute(albumId); break;

                case 5:
                    if (UnlockPartymode() == false) return;
                    CommandFromDict(commandIndex, commands)?.Execute(albumId); break;

                // This label is a named constant rather than a literal, so its number is defined
                // outside this method. The album is loaded asynchronously here instead of being
                // read from HeliumAlbumCache as later branches do.
                case AlbumMenuOpenInExplorer:
                    var album = await AlbumViewBusiness.GetSpecificAlbum(albumId);
                    // A missing album ends the method before Windows Explorer is opened with its
                    // path.
                    if (album == null) return;
                    OpenWindowsExplorer(album.AlbumPath, true); break;

                case 7:
                    if (UnlockPartymode() == false) return;
                    CommandFromDict(commandIndex, commands)?.Execute(albumId); break;
                
                case 8:
                    if (UnlockPartymode() == false) return;
                    CommandFromDict(commandIndex, commands)?.Execute(albumId); break;
                
                case 9:
                    CommandFromDict(commandIndex, commands)?.Execute(albumId); break;

                case 10:
                    if (UnlockPartymode() == false) return;
                    CommandFromDict(commandIndex, commands)?.Execute(albumId); break;

                case 11:
                    if (UnlockPartymode() == false) return;
                    CommandFromDict(commandIndex, commands)?.Execute(albumId); break;

                case 12:
                    if (UnlockPartymode() == false) return;
                    CommandFromDict(commandIndex, commands)?.Execute(albumId); break;

                case 13:
                    if (UnlockPartymode() == false) return;
                    CommandFromDict(commandIndex, commands)?.Execute(albumId); break;

                case 14:
                    // In this branch, an exception thrown by the unlock check or by the command's
                    // Execute is caught and discarded, so it never reaches the caller. When the
                    // command succeeds, the break inside the try ends the switch.
                    try
                    {
                        if (UnlockPartymode() == false) return;
                        CommandFromDict(commandIndex, commands)?.Execute(albumId); break;
                    }
                    catch { }
                    break;

                case 15:
                    CommandFromDict(commandIndex, commands)?.Execute(albumId); break;

                case 16:
                    CommandFromDict(commandIndex, commands)?.Execute(albumId); break;

                case 17:
                    CommandFromDict(commandIndex, commands)?.Execute(albumId); break;

                case 18:
                    if (UnlockPartymode() == false) return;
                    CommandFromDict(commandIndex, commands)?.Execute(albumId); break;

                case 19:
                    if (UnlockPartymode() == false) return;
                    CommandFromDict(commandIndex, commands)?.Execute(albumId); break;

                case 20:
                    if (UnlockPartymode() == false) return;
                    CommandFromDict(commandIndex, commands)?.Execute(albumId); break;

                // Case labels need not be in numeric order, so index 43 is handled here.
                // UnlockPartymode guards it like its neighbours.
                case 43:
                    if (UnlockPartymode() == false) return;
                    CommandFromDict(commandIndex, commands)?.Execute(albumId); break;

                case 21:
                    if (UnlockPartymode() == false) return;
                    CommandFromDict(commandIndex, commands)?.Execute(albumId); break;

                case 23:
                    CommandFromDict(commandIndex, commands)?.Execute(albumId); break;

                case 24:
                    if (UnlockPartymode() == false) return;
                    // The album is read from HeliumAlbumCache, and the branch returns if there is
                    // no cached entry. Its ArtistSortOrder then becomes the starting value passed
                    // to the sort-order change.
                    var heliumAlbum = HeliumAlbumCache.GetById(albumId);
                    if (heliumAlbum == null) return;
                    await ChangeSortOrderAsync(heliumAlbum.ArtistSortOrder, albumId);
                    break;

                case 25:
                    if (UnlockPartymode() == false) return;
                    await ChangeAlbumArtistAsync(albumId);
                    break;

                case 26:
                    if (UnlockPartymode() == false) return;
                    await AddAlbumToDefaultPlaylistAsync(albumId);
                    break;

                case 27:
                    // No unlock check and no await here, so the method can continue before this
                    // call's work is known to be done.
                    PerformPasteAlbumImage(albumId);
                    break;

                case 29:
                    // From this branch through the browse branches below, the cache result goes
                    // straight to the helper with no null check in this method, so each helper
                    // receives null when albumId is not cached.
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

                case 45:
                    // Opens the context-menu designer for the album view menu type. albumId and
                    // the commands dictionary are not used in this branch.
                    ContextMenuBuilderUserControl.ShowContextMenuBuilderDialog(Helium.App.Features.ContextMenuDesigner.ContextMenuTypes.AlbumView); break;
                    
            }
        }
    }
}
