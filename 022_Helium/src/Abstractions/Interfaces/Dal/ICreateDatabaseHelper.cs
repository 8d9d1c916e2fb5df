/*
 * Contract that hands out database setup text as strings, with one getter per table, default row
 * or schema change, covering users and groups, the music catalogue, playlists, webradio, podcasts,
 * ratings, settings, volumes and versioning. None of the methods take a connection and all of them
 * return text only, so running that text is left to the caller.
 */
using Helium.Abstractions.Types;

namespace Helium.Abstractions.Interfaces.Dal
{
    public interface ICreateDatabaseHelper
    {
        string GetCreateTblUsers();
        string GetCreateDefaultUser(bool setDefaultPassword =false);
        string GetCreateTblGroup();
        string GetCreateTblGroupRole();
        string GetCreateTblUserGroup();
        /// <summary>
        /// These two getters take no arguments, while the next two need user, group and role ids as
        /// ints, so those ids have to be known before their text can be built.
        /// </summary>
        string GetReturnDefaultUserID();
        string GetReturnDefaultGroupID();
        string GetCreateDefaultGroupRole(int groupID, int roleID);
        string GetCreateDefaultUserGroup(int userID, int groupID);
        string GetGroupID(string groupName);

        string GetCreateTblCountries();
        string GetCreateGenreStyle();
        string GetCreateGenreStyleMap();
        /// <summary>
        /// The two getters prefixed with 324 alter the genre-style map table, adding a primary key
        /// and a constraint, instead of creating a table.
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
        /// The insert getter takes the version string to place in its text, while the delete
        /// counterpart further down takes no argument.
        /// </summary>
        string GetInsertVersionSQL(string version);
        string GetCreateTblAddPaths();
        string GetCreateTblBlacklist();
        string GetDeleteVersionSQL();

        /// <summary>
        /// This is a settable property, unlike the getters, so the database type can be changed on
        /// the same helper instance.
        /// </summary>
        DatabaseTypes DatabaseType { get; set; }


        string GetCreateDefaultPlayQueue();
        string GetCreateTblTexts();
        string GetCreateTblSettings();
        string GetCreateTblAlbumCollections();
        string GetCreateTblAlbumCollections_x_Albums();
        /// <summary>
        /// This getter adds an album-artist index to the albums table instead of creating a table.
        /// </summary>
        string GetAddTblAlbums_AlbumArtistIndex();
        string GetCreateTblVolumes();

        string GetCreateTblVolume_x_detail();
        string GetCreateTblArtists_x_album();
    }
}
