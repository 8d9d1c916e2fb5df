/*
 * Supplies a string for each table, index, default row or version step of a new database, with
 * DatabaseType selecting the dialect. The ID-named members also return strings, not ints, so the
 * int ids that GetCreateDefaultGroupRole and GetCreateDefaultUserGroup take must be worked out by
 * the caller in between.
 */
namespace Helium.Dal.Core.Abstractions.Interfaces;

using Helium.Abstractions.Types;

public interface ICreateDatabaseHelper
{
    DatabaseTypes DatabaseType { get; set; }
    string GetCreateTblUsers();
    /// <summary>
    /// setDefaultPassword decides whether the default user is given a password.
    /// </summary>
    string GetCreateDefaultUser(bool setDefaultPassword);
    string GetCreateTblGroup();
    string GetCreateTblGroupRole();
    string GetCreateTblUserGroup();
    string GetReturnDefaultUserID();
    string GetReturnDefaultGroupID();
    string GetCreateDefaultGroup();
    /// <summary>
    /// Both ids are plain ints, so the caller must have the group and role ids before asking for
    /// this string.
    /// </summary>
    string GetCreateDefaultGroupRole(int groupID, int roleID);
    string GetCreateDefaultUserGroup(int userID, int groupID);
    string GetGroupID(string groupName);
    string GetCreateTblCountries();
    string GetCreateGenreStyle();
    string GetCreateGenreStyleMap();
    /// <summary>
    /// These two come in a pair for the genre-style map, one for its key and one for its
    /// constraint.
    /// </summary>
    string Get324AlterTblGenreStyleMap_AddGenreStyleMapPK();
    string Get324AlterTblGenreStyleMap_AddGenreStyleMapConstraint();
    string GetCreateTblGenres();
    string GetCreateTblPlaylistFolders();
    string GetCreateTblPlaylists();
    string GetCreateTblWebradioFolders();
    string GetCreateTblWebradio();
    string GetCreateTblLabels();
    string GetCreateTblArtists();
    string GetCreateTblAlbums();
    string GetCreateTblArtistRelations();
    string GetCreateTblDetail();
    string GetCreateTblComments();
    string GetCreateTblLyrics();
    string GetCreateTblHistory();
    string GetCreateTblEntries();
    string GetCreateTblCategories();
    string GetCreateTblCategory_x_Detail();
    string GetCreateTblLabels_x_Detail();
    string GetCreateTblGenre_x_Detail();
    string GetCreateTblArtists_x_Detail();
    string GetCreateAlbumReviewTable();
    string GetCreateTblVersion();
    string GetCreateTemp();
    string GetCreateTblSmpFolders();
    string GetCreateTblSmps();
    string GetCreateTblArtistRating();
    string GetCreateTblAlbumRating();
    string GetCreateTblRating();
    string GetCreateTblPodcastFolders();
    string GetCreateTblPodcast();
    string GetCreateTblPodcastItems();
    string GetCreateTblServices();
    string GetCreateTblTemplates();
    string GetCreateTblID();
    string GetCreateTblUserTexts();
    string GetCreateTblUserMappings();
    string GetCreateTblFavPaths();
    string GetCreateTblBulk();
    /// <summary>
    /// GetInsertVersionSQL takes the version text, while GetDeleteVersionSQL takes nothing.
    /// </summary>
    string GetInsertVersionSQL(string version);
    string GetCreateTblAddPaths();
    string GetDeleteVersionSQL();
    string GetCreateDefaultPlayQueue();
    string GetCreateTblTexts();
    string GetCreateTblSettings();
    string GetCreateTblAlbumCollections();
    string GetCreateTblAlbumCollections_x_Albums();
    string GetAddTblAlbums_AlbumArtistIndex();
    string GetCreateTblVolumes();
    string GetCreateTblVolume_x_detail();
    string GetCreateTblArtists_x_album();
    string GetCreateTblSyncJournal();
}
