/*
 * Declares the data-access contract for duplicate finding. Every member takes a LibraryConnection,
 * and the album, detail and count members also take a DuplicateFinderMode. Results come back as
 * reference collections, a soundex blacklist, album or detail lists, or integer counts.
 */
using System.Collections.Generic;
using Helium.App.Models.Types.DuplicateFinder;

namespace Helium.App.Dal.Interfaces
{
    public interface IDuplicateFinderDal
    {
        HeliumReferenceCollection GetIdList(LibraryConnection library, bool getAll);
        HeliumReferenceCollection GetIdsForDuplicateAlbums(LibraryConnection library);
        SoundexBlackList GetSoundexBlackList(LibraryConnection library);
        List<Album> GetAlbums(DuplicateFinderMode mode, LibraryConnection library);
        int GetAlbumCount(DuplicateFinderMode mode, LibraryConnection library);
        List<Detail> GetDetails(DuplicateFinderMode mode, LibraryConnection library);
        List<Detail> GetDetailsForUser(int userId, DuplicateFinderMode mode, LibraryConnection library);
        /// <summary>
        /// Overloaded with a userId variant, mirroring the GetDetails and GetDetailsForUser pair.
        /// </summary>
        int GetCount(DuplicateFinderMode mode, LibraryConnection library);
        int GetCount(int userId, DuplicateFinderMode mode, LibraryConnection library);
    }
}
