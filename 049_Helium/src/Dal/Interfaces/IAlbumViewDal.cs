/*
 * Declares the album contract: album lookups that return either full HeliumAlbum objects or bare
 * int ids, updates to album paths, pictures, favourites, reviews and background options, and album
 * collection management. The shape of each id result comes from its return type. HashSet results
 * hold unique ids with no defined order. List results keep whatever order and repeats the
 * implementation yields.
 */
using Helium.App.Models.Types;
using Helium.Models;
using Helium.App.Models.Helpers;
using System.Collections.Generic;
using System.Data.Common;
using System.Threading.Tasks;

namespace Helium.Dal.Interfaces
{
    public interface IAlbumViewDal
    {
        void UpdateAlbumPicturePath(int albumId, string newPath);
        void UpdateAlbumPath(int albumId, string newPath);
        List<HeliumTrack> GetTracksForAlbum(int albumId);
        HeliumAlbum GetAlbumFromReader(DbDataReader reader);
        List<int> GetAlbumIds(string sqlArg);
        List<int> GetAlbumsFromArtist(int artistId);
        List<int> GetAlbumsFromArtistByName(string albumArtist);
        HashSet<int> GetAlbumReviewIds();
        List<int> GetAlbumsFromLabel(int labelId);
        /// <summary>
        /// Returns full HeliumAlbum objects. GetAlbumIds and the other id queries return only int
        /// keys.
        /// </summary>
        List<HeliumAlbum> GetAlbums(string inStatement, string arg);
        List<HeliumAlbum> GetAlbumsAll();
        IMFileList GetFileListForAlbum(int albumId, bool existCheck);
        List<HeliumTrack> GetSubtracksForFile(int parentDetailId);
        /// <summary>
        /// These three are read-only properties, so callers cannot replace the lists through this
        /// interface. The List instances they return can still be modified.
        /// </summary>
        List<AlbumReleaseType> ReleaseTypes { get; }
        List<AlbumReleaseYear> Years { get; }
        List<string> AffectedArtists { get; }
        /// <summary>
        /// filterAlbums is a HashSet, so checking whether an album is in it is constant time on
        /// average.
        /// </summary>
        List<int> GetSuggestedAlbums(HeliumAlbum album, HashSet<int> filterAlbums);
        void SetAlbumFavourite(int albumId, bool isFavourite);
        /// <summary>
        /// Returns a Task, so callers must await it to see completion and any exception raised
        /// during the deletion.
        /// </summary>
        Task DeleteAlbum(int albumId, List<HeliumTrack> tracks);
        int GetEmptyAlbumid();
        List<int> GetAlbumsWhereTitleAppears(string title, string artist, string remix);
        List<string> LabelsForAlbum(int albumId);
        List<int> GetAlbumIdsFromSearch(string expr);
        List<TextItem> GetAlbumsOverallStatistics(HeliumAlbum album);

        List<int> GetAlbumsForGenre(int genreId);

        List<int> GetAlbumsForGenreStyle(int styleId);

        List<int> GetAlbumsFromYear(int year);

        HashSet<int> GetFilteredAlbumIds(string filter);

        /// <summary>
        /// This overloads the two-argument UpdateAlbumPath. It takes only an id and returns a
        /// string, and the compiler chooses between the two by argument count.
        /// </summary>
        string UpdateAlbumPath(int id);
        BackgroundPictureOptions GetBackgroundPictureOptions(int id);
        void SaveBackgroundPictureOptions(BackgroundPictureOptions options, int id);
        void UpdateAlbumArtists(string oldName, string newName);
        IEnumerable<int> GetAlbumsByAlbumArtist(string albumArtist);
        /// <summary>
        /// Returns a Dictionary&lt;int, string&gt;, so each int key appears at most once.
        /// </summary>
        Dictionary<int, string> GetAlbumCollections();
        List<int> AlbumsFromCollection(int collectionId);
        /// <summary>
        /// AlbumCollectionMap is a read-only property mapping an int key to a list of ints.
        /// GetAlbumCollections above is a method with string values.
        /// </summary>
        Dictionary<int, List<int>> AlbumCollectionMap { get; }
        void RemoveAlbumFromCollection(int collectionid, int albumId);
        void AddAlbumToCollection(int collectionid, int albumId);
        int CreateNewAlbumCollection(string name);

        void DeleteAlbumCollection(int id);

        void RenameAlbumCollection(int id, string newName);

        string GetAlbumReview(int albumId);
        void UpdateAlbumReview(int albumId, string data);
    }
}
