/*
 * Holds the fixed schema that FromBuilder reads to work out joins. Each entry maps a table name to
 * its TableDefinition, whose foreign keys map a local column to "ParentTable.ParentColumn".
 * FromBuilder turns every such key into a relationship, using the dictionary key as the child
 * table. It then links child and parent both ways in a graph, which it searches breadth-first to
 * chain joins between the tables a query names.
 */
namespace Helium.FromBuilder;

/// <summary>
/// Static, so every FromBuilder call reads the same shared table set; no per-instance schema is
/// involved.
/// </summary>
public static class TableSchema
{
    /// <summary>
    /// Tables with no foreign keys, such as tblalbums or tbluser, are reached only as parents. For
    /// example, a query naming tblhistory and tblalbums follows tblhistory→tbldetail→tblalbums.
    /// That path yields "INNER JOIN tbldetail ON tblhistory.detail_id = tbldetail.detail_id" and
    /// then "INNER JOIN tblalbums ON tbldetail.album_id = tblalbums.album_id". A value without
    /// exactly one dot is skipped when relationships are built.
    /// </summary>
    public static Dictionary<string, TableDefinition> Tables = new()
    {
        ["tblalbumrating"] = new("tblalbumrating", "albumrating_id", new()
        {
            ["album_id"] = "tblalbums.album_id",
            ["user_id"] = "tbluser.user_id"
        }),

        ["tblalbumreview"] = new("tblalbumreview", "album_id", new()
        {
            ["album_id"] = "tblalbums.album_id"
        }),

        ["tblalbums"] = new("tblalbums", "album_id"),

        ["tblartistrating"] = new("tblartistrating", "artistrating_id", new()
        {
            ["artist_id"] = "tblartists.artist_id",
            ["user_id"] = "tbluser.user_id"
        }),

        ["tblartist_x_detail"] = new("tblartist_x_detail", "artistxdetailpk", new()
        {
            ["artist_id"] = "tblartists.artist_id",
            ["detail_id"] = "tbldetail.detail_id"
        }),

        ["tblartists"] = new("tblartists", "artist_id", new()
        {
            ["country_id"] = "tblcountries.country_id"
        }),

        ["tblartists_x_album"] = new("tblartists_x_album", "artistxalbumpk", new()
        {
            ["artist_id"] = "tblartists.artist_id",
            ["album_id"] = "tblalbums.album_id"
        }),

        ["tblcountries"] = new("tblcountries", "country_id"),

        ["tbldetail"] = new("tbldetail", "detail_id", new()
        {
            ["album_id"] = "tblalbums.album_id"
        }),

        ["tblentries"] = new("tblentries", "entry_id", new()
        {
            ["playlist_id"] = "tblplaylists.playlist_id",
            ["detail_id"] = "tbldetail.detail_id"
        }),

        ["tblgenrestyles"] = new("tblgenrestyles", "genre_style_id"),

        ["tblgenre_x_detail"] = new("tblgenre_x_detail", "genrexdetailpk", new()
        {
            ["genre_id"] = "tblgenres.genre_id",
            ["detail_id"] = "tbldetail.detail_id"
        }),

        ["tblgenres"] = new("tblgenres", "genre_id", new()
        {
            ["genre_style_id"] = "tblgenrestyles.genre_style_id"
        }),

        ["tblhistory"] = new("tblhistory", "history_id", new()
        {
            ["detail_id"] = "tbldetail.detail_id",
            ["user_id"] = "tbluser.user_id"
        }),

        ["tbllabels"] = new("tbllabels", "label_id", new()
        {
            ["country_id"] = "tblcountries.country_id"
        }),

        ["tbllabels_x_detail"] = new("tbllabels_x_detail", "labelxdetailpk", new()
        {
            ["label_id"] = "tbllabels.label_id",
            ["detail_id"] = "tbldetail.detail_id"
        }),

        ["tblplaylistfolders"] = new("tblplaylistfolders", "folder_id", new()
        {
            ["user_id"] = "tbluser.user_id"
        }),

        ["tblplaylists"] = new("tblplaylists", "playlist_id", new()
        {
            ["user_id"] = "tbluser.user_id",
            ["folder_id"] = "tblplaylistfolders.folder_id"
        }),

        ["tblrating"] = new("tblrating", "rating_id", new()
        {
            ["detail_id"] = "tbldetail.detail_id",
            ["user_id"] = "tbluser.user_id"
        }),

        ["tbluser"] = new("tbluser", "user_id"),

        ["tblvolume_x_detail"] = new("tblvolume_x_detail", "collvol_id", new()
        {
            ["volume_id"] = "tblvolumes.collection_id",
            ["detail_id"] = "tbldetail.detail_id"
        }),

        ["tblvolumes"] = new("tblvolumes", "collection_id")
    };
}
