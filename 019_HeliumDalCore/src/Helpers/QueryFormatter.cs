/*
 * Rewrites SQL text for MySQL by replacing every case-insensitive occurrence of known table and
 * column names with the spelling stored in two static maps, and leaves SQL for any other database
 * untouched. Most keys map to themselves, so the net effect is normalizing letter case: tbldetail
 * becomes tblDetail, and tblID becomes tblid. Table names are replaced first, then column names,
 * with each pass working on the output of the previous one.
 */
using Helium.Abstractions.Types;

namespace Helium.Dal.Core.Helpers;

public class QueryFormatter
{
    
    /// <summary>
    /// Matches are substrings, not whole words, so a key also rewrites longer names that contain
    /// it. For example, in the column pass parent_detail_id becomes parent_Detail_ID, and the
    /// tblArtists key touches the prefix of tblArtists_x_album. Text inside string literals is
    /// rewritten as well.
    /// </summary>
    public static string FormatQuery(string sql, DatabaseTypes database)
    {
        if (database == DatabaseTypes.MySQL)
        {
            var output = sql;
            
            // Replace table names
            foreach (var key in _tableNames.Keys)
            {
                // Each key is handed to Regex.Replace as a pattern; the shown keys hold only
                // letters and underscores, so they match literally.
                output = output.ReplaceInsensitive(key, _tableNames[key]);
            }
            
            // Replace row names
            foreach (var key in _rowNames.Keys)
            {
                output = output.ReplaceInsensitive(key, _rowNames[key]);
            }
            return output;
        }

        // Any database type other than MySQL gets the input string back exactly as given.
        return sql;
    }
    
    /// <summary>
    /// Values fix the casing; tblID is the only entry whose value differs from its key, lowering
    /// the name to tblid.
    /// </summary>
    private static readonly Dictionary<string, string> _tableNames = new()
    {
        { "tblAddPaths", "tblAddPaths" },
        { "tblAlbumCollections", "tblAlbumCollections" },
        { "tblAlbumCollections_x_Albums", "tblAlbumCollections_x_Albums" },
        { "tblAlbumRating", "tblAlbumRating" },
        { "tblAlbumReview", "tblAlbumReview" },
        { "tblAlbums", "tblAlbums" },
        { "tblArtistRating", "tblArtistRating" },
        { "tblArtistRelations", "tblArtistRelations" },
        { "tblArtists", "tblArtists" },
        { "tblArtists_x_album", "tblArtists_x_album" },
        { "tblArtist_x_Detail", "tblArtist_x_Detail" },
        { "tblBulk", "tblBulk" },
        { "tblCategories", "tblCategories" },
        { "tblCategory_x_Detail", "tblCategory_x_Detail" },
        { "tblComments", "tblComments" },
        { "tblCountries", "tblCountries" },
        { "tblDetail", "tblDetail" },
        { "tblEntries", "tblEntries" },
        { "tblFavPaths", "tblFavPaths" },
        { "tblGenres", "tblGenres" },
        { "tblGenreStyleMap", "tblGenreStyleMap" },
        { "tblGenreStyles", "tblGenreStyles" },
        { "tblGenre_x_Detail", "tblGenre_x_Detail" },
        { "tblGroup", "tblGroup" },
        { "tblGroupRole", "tblGroupRole" },
        { "tblHistory", "tblHistory" },
        { "tblID", "tblid" },
        { "tblLabels", "tblLabels" },
        { "tblLabels_x_Detail", "tblLabels_x_Detail" },
        { "tblLyrics", "tblLyrics" },
        { "tblPlaylistFolders", "tblPlaylistFolders" },
        { "tblPlaylists", "tblPlaylists" },
        { "tblPodcast", "tblPodcast" },
        { "tblPodcastFolders", "tblPodcastFolders" },
        { "tblPodcastItem", "tblPodcastItem" },
        { "tblRating", "tblRating" },
        { "tblServices", "tblServices" },
        { "tblSettings", "tblSettings" },
        { "tblSmpFolders", "tblSmpFolders" },
        { "tblSmps", "tblSmps" },
        { "tblTemplates", "tblTemplates" },
        { "tblTexts", "tblTexts" },
        { "tblUser", "tblUser" },
        { "tblUserGroup", "tblUserGroup" },
        { "tblUserMap", "tblUserMap" },
        { "tblUserTexts", "tblUserTexts" },
        { "tblVersion", "tblVersion" },
        { "tblVolumes", "tblVolumes" },
        { "tblvolume_x_detail", "tblvolume_x_detail" },
        { "tblWebradio", "tblWebradio" },
        { "tblWebradioFolders", "tblWebradioFolders" }
    };
    
    /// <summary>
    /// Holds column names despite the field name; isdirty and genre_style_id are kept all
    /// lowercase, and the rest are mixed case.
    /// </summary>
    private static readonly Dictionary<string, string> _rowNames = new()
    {
        { "Album_ID", "Album_ID" },
        { "Detail_ID", "Detail_ID" },
        { "User_ID", "User_ID" },
        { "genre_style_id", "genre_style_id" },
        { "Artist_ID", "Artist_ID" },
        { "Label_ID", "Label_ID" },
        { "Genre_ID", "Genre_ID" },
        { "Entry_ID", "Entry_ID" },
        { "IsFavourite", "IsFavourite" },
        { "isdirty", "isdirty" },
        { "IsVA", "IsVA" },
    };
}
