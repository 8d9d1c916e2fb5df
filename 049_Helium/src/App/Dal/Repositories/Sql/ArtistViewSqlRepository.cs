/*
 * Builds the SQL text for artist reads and writes: countries, relations, ratings, biography and
 * picture fields, play statistics, merging one artist into another, and the tblID mapping. Each
 * method takes a DatabaseTypes value and returns a string that the caller runs with its own
 * command, binding every @name placeholder itself. Most methods return one statement shared by
 * SQLite, SQL Server, MySQL and PostgreSQL; GetArtistOverallStatistics and RelationsForLetter
 * branch per dialect, and the two play-statistics methods split the engines between them. Any
 * other enum value yields an empty string. The class holds no state, so statements depend on each
 * other only through the rows they change.
 */
using Helium.Abstractions.Types;

namespace Helium.App.Dal.Repositories.Sql;

/// <summary>
/// SQL queries for artist operations
/// </summary>
public static class ArtistViewSqlRepository
{
    /// <summary>
    /// Get all countries
    /// </summary>
    public static string GetCountries(DatabaseTypes database) => database switch
    {
        DatabaseTypes.SQLite or DatabaseTypes.SQLServer or DatabaseTypes.MySQL or DatabaseTypes.PostgreSQL =>
            "SELECT DISTINCT Country_id, CountryName FROM tblCountries ORDER BY CountryName",
        _ => string.Empty
    };

    /// <summary>
    /// Matches ArtistName exactly, so it returns no row for an unknown name and one row per artist
    /// when several share the name.
    /// </summary>
    public static string GetArtistId(DatabaseTypes database) => database switch
    {
        DatabaseTypes.SQLite or DatabaseTypes.SQLServer or DatabaseTypes.MySQL or DatabaseTypes.PostgreSQL =>
            "SELECT tblArtists.Artist_ID FROM tblArtists WHERE tblArtists.ArtistName=@name",
        _ => string.Empty
    };

    /// <summary>
    /// whereClause is inserted verbatim after WHERE, so it must be a complete condition over
    /// tblArtists, tblArtistRating, tblArtist_x_detail or tblDetail columns. The inner joins drop
    /// artists with no rating row or no linked track. DISTINCT collapses the join fan-out: an
    /// artist with 2 rating rows and 3 tracks produces 6 joined rows but one id.
    /// </summary>
    public static string GetArtistIds(DatabaseTypes database, string whereClause) => database switch
    {
        DatabaseTypes.SQLite or DatabaseTypes.SQLServer or DatabaseTypes.MySQL or DatabaseTypes.PostgreSQL =>
            $"SELECT DISTINCT tblArtists.Artist_ID FROM tblArtists INNER JOIN tblArtistRating ON tblArtists.Artist_ID = tblArtistRating.Artist_ID INNER JOIN tblArtist_x_detail ON tblArtists.artist_id = tblArtist_x_detail.artist_id INNER JOIN tblDetail ON tblArtist_x_detail.detail_id = tblDetail.detail_id WHERE {whereClause}",
        _ => string.Empty
    };

    /// <summary>
    /// Lists every artist id without the joins and filter of GetArtistIds, so artists lacking
    /// rating rows or tracks are included.
    /// </summary>
    public static string GetArtistIdsOptimized(DatabaseTypes database) => database switch
    {
        DatabaseTypes.SQLite or DatabaseTypes.SQLServer or DatabaseTypes.MySQL or DatabaseTypes.PostgreSQL =>
            "SELECT DISTINCT tblArtists.Artist_ID FROM tblArtists",
        _ => string.Empty
    };

    /// <summary>
    /// Same statement as GetArtistsByRelationType apart from letter case: related ids for one
    /// artist and one relation type, read in the direction Artist_ID to RelatedArtist_ID.
    /// </summary>
    public static string GetSimilarArtists(DatabaseTypes database) => database switch
    {
        DatabaseTypes.SQLite or DatabaseTypes.SQLServer or DatabaseTypes.MySQL or DatabaseTypes.PostgreSQL =>
            "SELECT relatedartist_id FROM tblartistrelations WHERE artist_id = @artistid AND relationtype = @relationtype",
        _ => string.Empty
    };

    /// <summary>
    /// Changes only artistpicturepath. UpdateArtistInfoWithPicture writes the same column together
    /// with the other info fields.
    /// </summary>
    public static string UpdateArtistPicture(DatabaseTypes database) => database switch
    {
        DatabaseTypes.SQLite or DatabaseTypes.SQLServer or DatabaseTypes.MySQL or DatabaseTypes.PostgreSQL =>
            "UPDATE tblartists SET artistpicturepath = @picturepath WHERE artist_id=@artistId",
        _ => string.Empty
    };

    /// <summary>
    /// Updates an existing rating row for the artist and user pair. If CreateArtistRating never
    /// added that row, no row changes and the flag is not stored.
    /// </summary>
    public static string SetArtistFavourite(DatabaseTypes database) => database switch
    {
        DatabaseTypes.SQLite or DatabaseTypes.SQLServer or DatabaseTypes.MySQL or DatabaseTypes.PostgreSQL =>
            "UPDATE tblArtistRating SET isfavourite=@isfav WHERE artist_id=@artistid AND user_id=@userid",
        _ => string.Empty
    };

    /// <summary>
    /// Returns the biography column for a single artist id; no row when the id is absent.
    /// </summary>
    public static string GetBiography(DatabaseTypes database) => database switch
    {
        DatabaseTypes.SQLite or DatabaseTypes.SQLServer or DatabaseTypes.MySQL or DatabaseTypes.PostgreSQL =>
            "SELECT biography FROM tblArtists WHERE artist_id=@artistid",
        _ => string.Empty
    };

    public static string DeleteRelationsByType(DatabaseTypes database) => database switch
    {
        DatabaseTypes.SQLite or DatabaseTypes.SQLServer or DatabaseTypes.MySQL or DatabaseTypes.PostgreSQL =>
            "DELETE FROM tblArtistRelations WHERE ((artist_id = @artistid) AND (RelationType = @relation1)) OR ((RelatedArtist_ID = @relatedartist) AND (RelationType = @relation2))",
        _ => string.Empty
    };

    public static string DeleteRelationsByTypeSingle(DatabaseTypes database) => database switch
    {
        DatabaseTypes.SQLite or DatabaseTypes.SQLServer or DatabaseTypes.MySQL or DatabaseTypes.PostgreSQL =>
            "DELETE FROM tblArtistRelations WHERE (artist_id = @artistid) AND (RelationType = @relation)",
        _ => string.Empty
    };

    /// <summary>
    /// Inserts one relation row (Artist_ID, RelatedArtist_ID, RelationType). The statement does not
    /// check for an existing identical row, so running it twice stores the pair twice.
    /// </summary>
    public static string CreateGroupMember(DatabaseTypes database) => database switch
    {
        DatabaseTypes.SQLite or DatabaseTypes.SQLServer or DatabaseTypes.MySQL or DatabaseTypes.PostgreSQL =>
            "INSERT INTO tblArtistRelations (Artist_ID, RelatedArtist_ID, RelationType) VALUES (@artistid, @memberid, @relation) ",
        _ => string.Empty
    };

    public static string UpdateArtistInfo(DatabaseTypes database) => database switch
    {
        DatabaseTypes.SQLite or DatabaseTypes.SQLServer or DatabaseTypes.MySQL or DatabaseTypes.PostgreSQL =>
            "UPDATE tblArtists SET Country_id = @countryid, Biography = @biography, Formed = @formed, Disbanded = @disbanded, ArtistUrl = @artistUrl, BornName = @bornName, IsArtist = @isArtist, FormedDate = @formedDate, DisbandedDate = @disbandedDate, HasBiography = @hasBiography, ArtistSortOrder = @artistSortOrder WHERE artist_id=@artistId",
        _ => string.Empty
    };

    /// <summary>
    /// Inserts a name only and returns no id. GetCountryId retrieves the new Country_id by the same
    /// name afterwards.
    /// </summary>
    public static string CreateCountry(DatabaseTypes database) => database switch
    {
        DatabaseTypes.SQLite or DatabaseTypes.SQLServer or DatabaseTypes.MySQL or DatabaseTypes.PostgreSQL =>
            "INSERT INTO tblCountries (CountryName) VALUES (@country)",
        _ => string.Empty
    };

    /// <summary>
    /// Exact-name lookup. More than one row comes back if the same CountryName was inserted more
    /// than once.
    /// </summary>
    public static string GetCountryId(DatabaseTypes database) => database switch
    {
        DatabaseTypes.SQLite or DatabaseTypes.SQLServer or DatabaseTypes.MySQL or DatabaseTypes.PostgreSQL =>
            "SELECT Country_id FROM tblCountries WHERE CountryName=@country",
        _ => string.Empty
    };

    /// <summary>
    /// Counts one user's plays of each track linked to the artist, most-played first. The inner
    /// joins to tblHistory and tblRating drop tracks the user never played or never rated. SQLite
    /// gets an empty string here and uses GetPlayStatisticsForArtistSqlite instead.
    /// </summary>
    public static string GetPlayStatisticsForArtist(DatabaseTypes database) => database switch
    {
        DatabaseTypes.SQLServer or DatabaseTypes.MySQL or DatabaseTypes.PostgreSQL =>
            "select tblDetail.detail_id, tblDetail.Album_ID, tblDetail.title, tblDetail.subtitle, tblDetail.remix, tblRating.isfavourite, count(tblHistory.detail_id) as cnt FROM tblRating INNER JOIN tblDetail ON tblDetail.detail_id = tblRating.detail_id INNER JOIN tblArtist_x_detail ON tblDetail.detail_id = tblArtist_x_Detail.detail_id INNER JOIN tblHistory ON tblHistory.detail_id = tblDetail.detail_id " +
            "where tblArtist_x_Detail.artist_id = @artistid AND tblHistory.user_id=@userid AND tblrating.user_id=@userid GROUP BY tblDetail.detail_id, tblDetail.Album_ID, tblDetail.title, tblDetail.subtitle, tblDetail.remix, tblrating.isfavourite ORDER BY cnt DESC ",
        _ => string.Empty
    };

    /// <summary>
    /// The SQLite variant replaces the tblArtist_x_detail join with a detail_id IN list.
    /// inStatement must be comma-separated ids, such as those read through GetDetailIdsForArtist.
    /// Grouping, the user filter and the descending cnt order match the other engines.
    /// </summary>
    public static string GetPlayStatisticsForArtistSqlite(DatabaseTypes database, string inStatement) => database switch
    {
        DatabaseTypes.SQLite =>
            $"select tblDetail.detail_id, tblDetail.Album_ID, tblDetail.title, tblDetail.subtitle, tblDetail.remix, tblRating.isfavourite, count(tblHistory.detail_id) as cnt FROM tblRating INNER JOIN tblDetail ON tblDetail.detail_id = tblRating.detail_id INNER JOIN tblHistory ON tblHistory.detail_id = tblDetail.detail_id where tbldetail.detail_id in ({inStatement}) AND tblHistory.user_id=@userid AND tblrating.user_id=@userid GROUP BY tblDetail.detail_id, tblDetail.Album_ID, tblDetail.title, tblDetail.subtitle, tblDetail.remix, tblrating.isfavourite ORDER BY cnt DESC ",
        _ => string.Empty
    };

    /// <summary>
    /// Counts one user's plays of the artist per year, newest year first. Each engine extracts the
    /// year with its own function. SQL Server repeats the DatePart expression in GROUP BY because
    /// it cannot group by the dp alias. SQLite's strftime yields the year as text. Example: three
    /// plays in 2020 and one in 2021 give rows (2021, 1) and (2020, 3).
    /// </summary>
    public static string GetArtistOverallStatistics(DatabaseTypes database) => database switch
    {
        DatabaseTypes.SQLite =>
            "select strftime('%Y', tblhistory.PlayedDate) as dp, count(tbldetail.detail_id) FROM tblArtists INNER JOIN tblArtist_x_detail ON tblArtist_x_detail.artist_id = tblArtists.artist_id INNER JOIN tblDetail ON tblDetail.detail_id = tblArtist_x_detail.detail_id INNER JOIN tblHistory ON tblHistory.detail_id = tbldetail.detail_id WHERE tblartists.artist_id=@artistid and tblhistory.user_id=@userid GROUP BY dp ORDER BY dp DESC ",
        DatabaseTypes.SQLServer =>
            "select DatePart(year, tblhistory.PlayedDate) as dp, count(tbldetail.detail_id) FROM tblArtists INNER JOIN tblArtist_x_detail ON tblArtist_x_detail.artist_id = tblArtists.artist_id INNER JOIN tblDetail ON tblDetail.detail_id = tblArtist_x_detail.detail_id INNER JOIN tblHistory ON tblHistory.detail_id = tbldetail.detail_id WHERE tblartists.artist_id=@artistid and tblhistory.user_id=@userid GROUP BY DatePart(year, tblhistory.PlayedDate) ORDER BY dp DESC ",
        DatabaseTypes.MySQL =>
            "select Year(tblhistory.PlayedDate) as dp, count(tbldetail.detail_id) FROM tblArtists INNER JOIN tblArtist_x_detail ON tblArtist_x_detail.artist_id = tblArtists.artist_id INNER JOIN tblDetail ON tblDetail.detail_id = tblArtist_x_detail.detail_id INNER JOIN tblHistory ON tblHistory.detail_id = tbldetail.detail_id WHERE tblartists.artist_id=@artistid and tblhistory.user_id=@userid GROUP BY dp ORDER BY dp DESC ",
        DatabaseTypes.PostgreSQL =>
            "select EXTRACT('year' FROM tblhistory.PlayedDate) as dp, count(tbldetail.detail_id) FROM tblArtists INNER JOIN tblArtist_x_detail ON tblArtist_x_detail.artist_id = tblArtists.artist_id INNER JOIN tblDetail ON tblDetail.detail_id = tblArtist_x_detail.detail_id INNER JOIN tblHistory ON tblHistory.detail_id = tbldetail.detail_id WHERE tblartists.artist_id=@artistid and tblhistory.user_id=@userid GROUP BY dp ORDER BY dp DESC ",
        _ => string.Empty
    };

    /// <summary>
    /// Reads the artist's track ids from the link table; GetDetailIdsFromArtistXDetailByArtistId
    /// runs the same query.
    /// </summary>
    public static string GetDetailIdsForArtist(DatabaseTypes database) => database switch
    {
        DatabaseTypes.SQLite or DatabaseTypes.SQLServer or DatabaseTypes.MySQL or DatabaseTypes.PostgreSQL =>
            "select detail_id from tblArtist_x_Detail where artist_id = @artistid",
        _ => string.Empty
    };

    public static string GetArtistsForGenre(DatabaseTypes database) => database switch
    {
        DatabaseTypes.SQLite or DatabaseTypes.SQLServer or DatabaseTypes.MySQL or DatabaseTypes.PostgreSQL =>
            "select tblArtists.artist_id FROM tblArtistRating INNER JOIN tblartists ON tblartists.artist_id = tblartistrating.artist_id INNER JOIN tblartist_x_detail ON tblartist_x_detail.artist_id = tblartists.artist_id INNER JOIN tbldetail ON tbldetail.detail_id = tblartist_x_detail.detail_id INNER JOIN tblgenre_x_detail ON tblgenre_x_detail.detail_id = tbldetail.detail_id WHERE tblgenre_x_detail.genre_id = @genreid and tblartistrating.user_id=@userid",
        _ => string.Empty
    };

    /// <summary>
    /// arg is appended right after genre_style_id, so it must supply both the operator and the
    /// operand, for example "= 3" or "IN (1, 2)". As in GetArtistsForGenre, ids repeat once per
    /// matching track.
    /// </summary>
    public static string GetArtistsForGenreStyle(DatabaseTypes database, string arg) => database switch
    {
        DatabaseTypes.SQLite or DatabaseTypes.SQLServer or DatabaseTypes.MySQL or DatabaseTypes.PostgreSQL =>
            "select tblArtists.artist_id FROM tblArtistRating INNER JOIN tblartists ON tblartists.artist_id = tblartistrating.artist_id INNER JOIN tblartist_x_detail ON tblartist_x_detail.artist_id = tblartists.artist_id INNER JOIN tbldetail ON tbldetail.detail_id = tblartist_x_detail.detail_id INNER JOIN tblgenre_x_detail ON tblgenre_x_detail.detail_id = tbldetail.detail_id inner join tblGenres on tblgenres.genre_id = tblGenre_x_Detail.genre_id WHERE tblgenres.genre_style_id " + arg + " and tblartistrating.user_id=@userid",
        _ => string.Empty
    };

    /// <summary>
    /// Reads the single picturesettings value; UpdateArtistPictureOptions writes it back.
    /// </summary>
    public static string GetArtistPictureOptions(DatabaseTypes database) => database switch
    {
        DatabaseTypes.SQLite or DatabaseTypes.SQLServer or DatabaseTypes.MySQL or DatabaseTypes.PostgreSQL =>
            "select picturesettings FROM tblartists where artist_id=@artistid",
        _ => string.Empty
    };

    /// <summary>
    /// Replaces picturesettings for one artist. This is the only artist statement here that ends
    /// with a semicolon.
    /// </summary>
    public static string UpdateArtistPictureOptions(DatabaseTypes database) => database switch
    {
        DatabaseTypes.SQLite or DatabaseTypes.SQLServer or DatabaseTypes.MySQL or DatabaseTypes.PostgreSQL =>
            "UPDATE tblartists SET picturesettings=@settings WHERE artist_id=@artistid;",
        _ => string.Empty
    };

    /// <summary>
    /// inStatement is spliced inside IN ( ) as comma-separated detail ids. Without DISTINCT, an
    /// artist appears once per matching id. An empty list produces IN (), which SQLite accepts but
    /// SQL Server, MySQL and PostgreSQL reject.
    /// </summary>
    public static string GetArtistIdsFromDetailIds(DatabaseTypes database, string inStatement) => database switch
    {
        DatabaseTypes.SQLite or DatabaseTypes.SQLServer or DatabaseTypes.MySQL or DatabaseTypes.PostgreSQL =>
            $"SELECT artist_id FROM tblartist_x_detail WHERE detail_id IN ({inStatement})",
        _ => string.Empty
    };

    /// <summary>
    /// Renames only the tblArtists row. The name copied into tblArtist_x_detail is changed
    /// separately by UpdateArtistDetailName.
    /// </summary>
    public static string UpdateArtistName(DatabaseTypes database) => database switch
    {
        DatabaseTypes.SQLite or DatabaseTypes.SQLServer or DatabaseTypes.MySQL or DatabaseTypes.PostgreSQL =>
            "UPDATE tblArtists SET artistname=@name WHERE artist_id=@artistid",
        _ => string.Empty
    };

    public static string UpdateArtistDetailName(DatabaseTypes database) => database switch
    {
        DatabaseTypes.SQLite or DatabaseTypes.SQLServer or DatabaseTypes.MySQL or DatabaseTypes.PostgreSQL =>
            "UPDATE tblArtist_x_detail SET artist=@name, artistsortorder=@name WHERE artist_id=@artistid",
        _ => string.Empty
    };

    /// <summary>
    /// Get all artists that have album appearances (tblArtists_x_album).
    /// Returns (Artist_ID, ArtistName) pairs.
    /// </summary>
    public static string GetAllAlbumArtists(DatabaseTypes database) => database switch
    {
        DatabaseTypes.SQLite or DatabaseTypes.SQLServer or DatabaseTypes.MySQL or DatabaseTypes.PostgreSQL =>
            @"select tblArtists.Artist_ID, tblArtists.ArtistName  
                 from tblArtists 
                 inner join tblArtists_x_album on tblArtists.Artist_ID = tblArtists_x_album.Artist_ID",
        _ => string.Empty
    };

    public static string UpdateArtistDetailMerge(DatabaseTypes database) => database switch
    {
        DatabaseTypes.SQLite or DatabaseTypes.SQLServer or DatabaseTypes.MySQL or DatabaseTypes.PostgreSQL =>
            "UPDATE tblArtist_x_detail SET artist=@artist, artistsortorder=@artist, artist_id=@artistid WHERE artist_id=@oldartistid",
        _ => string.Empty
    };

    /// <summary>
    /// Repoints every user's rating rows from the old artist id to the new one.
    /// </summary>
    public static string UpdateArtistRatingMerge(DatabaseTypes database) => database switch
    {
        DatabaseTypes.SQLite or DatabaseTypes.SQLServer or DatabaseTypes.MySQL or DatabaseTypes.PostgreSQL =>
            "UPDATE tblArtistRating SET artist_id=@newid WHERE artist_id=@oldid",
        _ => string.Empty
    };

    /// <summary>
    /// Repoints relations owned by the old artist. UpdateRelatedArtistMerge handles the other
    /// direction.
    /// </summary>
    public static string UpdateArtistRelationsMerge(DatabaseTypes database) => database switch
    {
        DatabaseTypes.SQLite or DatabaseTypes.SQLServer or DatabaseTypes.MySQL or DatabaseTypes.PostgreSQL =>
            "UPDATE tblArtistRelations SET artist_id=@newid WHERE artist_id=@oldid",
        _ => string.Empty
    };

    public static string UpdateRelatedArtistMerge(DatabaseTypes database) => database switch
    {
        DatabaseTypes.SQLite or DatabaseTypes.SQLServer or DatabaseTypes.MySQL or DatabaseTypes.PostgreSQL =>
            "UPDATE tblArtistRelations SET RelatedArtist_ID=@newid WHERE RelatedArtist_ID=@oldid",
        _ => string.Empty
    };

    /// <summary>
    /// Removes self-references. These arise after repointing when the two merged artists were
    /// related: a row (5 -&gt; 9), with 5 merged into 9, becomes (9 -&gt; 9).
    /// </summary>
    public static string DeleteOrphanedRelationsMerge(DatabaseTypes database) => database switch
    {
        DatabaseTypes.SQLite or DatabaseTypes.SQLServer or DatabaseTypes.MySQL or DatabaseTypes.PostgreSQL =>
            "DELETE FROM tblArtistRelations WHERE artist_id=RelatedArtist_ID",
        _ => string.Empty
    };

    public static string DeleteOldRelationsMerge(DatabaseTypes database) => database switch
    {
        DatabaseTypes.SQLite or DatabaseTypes.SQLServer or DatabaseTypes.MySQL or DatabaseTypes.PostgreSQL =>
            "DELETE FROM tblArtists WHERE artist_id=@oldid",
        _ => string.Empty
    };

    /// <summary>
    /// Get genres from artist
    /// </summary>
    public static string GenresFromArtist(DatabaseTypes database) => database switch
    {
        DatabaseTypes.SQLite or DatabaseTypes.SQLServer or DatabaseTypes.MySQL or DatabaseTypes.PostgreSQL =>
            @"select distinct tblgenres.GenreName, tblgenres.Genre_ID, tbldetail.genre 
                 from tblgenres 
                 inner join tblgenre_x_detail on tblgenre_x_detail.Genre_ID = tblgenres.Genre_ID 
                 inner join tbldetail on tbldetail.Detail_ID = tblgenre_x_detail.Detail_ID 
                 inner join tblartist_x_detail on tblartist_x_detail.Detail_ID = tbldetail.Detail_ID 
                 inner join tblartists on tblartists.Artist_ID = tblartist_x_detail.Artist_ID 
                 where tblartists.Artist_ID = @artistid 
                 order by tbldetail.genre",
        _ => string.Empty
    };

    /// <summary>
    /// Get all tblArtists_x_album rows (Album_ID, artist_id).
    /// </summary>
    public static string GetAlbumArtistMapper(DatabaseTypes database) => database switch
    {
        DatabaseTypes.SQLite or DatabaseTypes.SQLServer or DatabaseTypes.MySQL or DatabaseTypes.PostgreSQL =>
            "SELECT Album_ID, artist_id FROM tblArtists_x_album",
        _ => string.Empty
    };

    /// <summary>
    /// Get all tblArtists_x_album rows with command data, ordered by album and order number.
    /// </summary>
    public static string GetAlbumArtistCommands(DatabaseTypes database) => database switch
    {
        DatabaseTypes.SQLite or DatabaseTypes.SQLServer or DatabaseTypes.MySQL or DatabaseTypes.PostgreSQL =>
            "select Album_ID, command, ordernumber FROM tblartists_x_album order by album_id, ordernumber",
        _ => string.Empty
    };

    /// <summary>
    /// Update artist info (no country, no formed/disbanded dates)
    /// </summary>
    public static string UpdateArtistInfoLite(DatabaseTypes database) => database switch
    {
        DatabaseTypes.SQLite or DatabaseTypes.SQLServer or DatabaseTypes.MySQL or DatabaseTypes.PostgreSQL =>
            "UPDATE tblArtists SET Biography = @biography, Formed = @formed, Disbanded = @disbanded, ArtistUrl = @artistUrl, BornName = @bornName, IsArtist = @isArtist, HasBiography = @hasBiography, ArtistSortOrder = @artistSortOrder WHERE artist_id=@artistId",
        _ => string.Empty
    };

    /// <summary>
    /// Update artist info with country (no formed/disbanded dates)
    /// </summary>
    public static string UpdateArtistInfoLiteWithCountry(DatabaseTypes database) => database switch
    {
        DatabaseTypes.SQLite or DatabaseTypes.SQLServer or DatabaseTypes.MySQL or DatabaseTypes.PostgreSQL =>
            "UPDATE tblArtists SET Biography = @biography, Formed = @formed, Disbanded = @disbanded, ArtistUrl = @artistUrl, BornName = @bornName, IsArtist = @isArtist, HasBiography = @hasBiography, ArtistSortOrder = @artistsortorder, Country_Id = @countryid WHERE artist_id=@artistId",
        _ => string.Empty
    };

    /// <summary>
    /// Returns whole artist names, one row per distinct name, not single letters. Only relation
    /// targets (joined on RelatedArtist_ID) with TotalItems above zero are included, sorted by
    /// name.
    /// </summary>
    public static string RelationLetters(DatabaseTypes database) => database switch
    {
        DatabaseTypes.SQLite or DatabaseTypes.SQLServer or DatabaseTypes.MySQL or DatabaseTypes.PostgreSQL =>
            "select distinct tblArtists.ArtistName from tblArtistRelations inner join tblArtists on tblArtists.Artist_ID = tblArtistRelations.RelatedArtist_ID where tblArtists.TotalItems > 0 order by tblArtists.ArtistName",
        _ => string.Empty
    };

    public static string RelationsForLetter(DatabaseTypes database) => database switch
    {
        DatabaseTypes.SQLite =>
            "select distinct tblArtists.ArtistName, tblArtists.Artist_ID from tblArtistRelations inner join tblArtists on tblArtists.Artist_ID = tblArtistRelations.Artist_ID where substr(tblArtists.ArtistName, 1, 1) = @letter",
        DatabaseTypes.SQLServer =>
            "select distinct tblArtists.ArtistName, tblArtists.Artist_ID from tblArtistRelations inner join tblArtists on tblArtists.Artist_ID = tblArtistRelations.Artist_ID where SUBSTRING(tblArtists.ArtistName, 1, 1) = @letter",
        DatabaseTypes.MySQL =>
            "select distinct tblArtists.ArtistName, tblArtists.Artist_ID from tblArtistRelations inner join tblArtists on tblArtists.Artist_ID = tblArtistRelations.Artist_ID where substr(tblArtists.ArtistName, 1, 1) = @letter",
        DatabaseTypes.PostgreSQL =>
            "select distinct tblArtists.ArtistName, tblArtists.Artist_ID from tblArtistRelations inner join tblArtists on tblArtists.Artist_ID = tblArtistRelations.Artist_ID where substr(tblArtists.ArtistName, 1, 1) = @letter",
        _ => string.Empty
    };

    /// <summary>
    /// The inner join to tblArtists drops relations whose target id has no artist row.
    /// GetRelationsOwnedByArtist returns those rows as well. Results are grouped by RelationType
    /// order.
    /// </summary>
    public static string GetArtistRelations(DatabaseTypes database) => database switch
    {
        DatabaseTypes.SQLite or DatabaseTypes.SQLServer or DatabaseTypes.MySQL or DatabaseTypes.PostgreSQL =>
            "select tblArtistRelations.RelatedArtist_ID, tblArtistRelations.RelationType from tblArtistRelations inner join tblArtists on tblArtists.Artist_ID = tblArtistRelations.RelatedArtist_ID where tblArtistRelations.Artist_ID = @artistid order by tblArtistRelations.RelationType",
        _ => string.Empty
    };

    /// <summary>
    /// Related ids of one type in the owner direction, with no existence check on the target
    /// artist.
    /// </summary>
    public static string GetArtistsByRelationType(DatabaseTypes database) => database switch
    {
        DatabaseTypes.SQLite or DatabaseTypes.SQLServer or DatabaseTypes.MySQL or DatabaseTypes.PostgreSQL =>
            "select tblArtistRelations.RelatedArtist_ID from tblArtistRelations where tblArtistRelations.Artist_ID = @artistid and tblArtistRelations.RelationType = @relationtype",
        _ => string.Empty
    };

    /// <summary>
    /// Every relation the artist owns, without the tblArtists join, so dangling targets are
    /// included.
    /// </summary>
    public static string GetRelationsOwnedByArtist(DatabaseTypes database) => database switch
    {
        DatabaseTypes.SQLite or DatabaseTypes.SQLServer or DatabaseTypes.MySQL or DatabaseTypes.PostgreSQL =>
            "select RelatedArtist_ID, RelationType from tblArtistRelations where Artist_ID = @artistid",
        _ => string.Empty
    };

    /// <summary>
    /// Reverse direction: rows in which the artist is the target, returning the owning Artist_ID
    /// and the type.
    /// </summary>
    public static string GetRelationsPointingToArtist(DatabaseTypes database) => database switch
    {
        DatabaseTypes.SQLite or DatabaseTypes.SQLServer or DatabaseTypes.MySQL or DatabaseTypes.PostgreSQL =>
            "select Artist_ID, RelationType from tblArtistRelations where RelatedArtist_ID = @artistid",
        _ => string.Empty
    };

    /// <summary>
    /// Clears the owner side only. DeleteAllRelationsPointingToArtist clears the target side, so
    /// removing all of an artist's relations takes both statements.
    /// </summary>
    public static string DeleteAllRelationsOwnedByArtist(DatabaseTypes database) => database switch
    {
        DatabaseTypes.SQLite or DatabaseTypes.SQLServer or DatabaseTypes.MySQL or DatabaseTypes.PostgreSQL =>
            "delete from tblArtistRelations where Artist_ID = @artistid",
        _ => string.Empty
    };

    /// <summary>
    /// Deletes rows whose RelatedArtist_ID is the artist, leaving rows the artist owns.
    /// </summary>
    public static string DeleteAllRelationsPointingToArtist(DatabaseTypes database) => database switch
    {
        DatabaseTypes.SQLite or DatabaseTypes.SQLServer or DatabaseTypes.MySQL or DatabaseTypes.PostgreSQL =>
            "delete from tblArtistRelations where RelatedArtist_ID = @artistid",
        _ => string.Empty
    };

    /// <summary>
    /// Returns every artist–track link, ordered by artist_id so that all rows of one artist are
    /// consecutive.
    /// </summary>
    public static string GetAllCrossTracks(DatabaseTypes database) => database switch
    {
        DatabaseTypes.SQLite or DatabaseTypes.SQLServer or DatabaseTypes.MySQL or DatabaseTypes.PostgreSQL =>
            "select artist_id, detail_id from tblartist_x_detail order by artist_id",
        _ => string.Empty
    };

    /// <summary>
    /// Like SetArtistFavourite, this only changes an existing rating row for the artist and user,
    /// and does nothing when none exists.
    /// </summary>
    public static string UpdateArtistRating(DatabaseTypes database) => database switch
    {
        DatabaseTypes.SQLite or DatabaseTypes.SQLServer or DatabaseTypes.MySQL or DatabaseTypes.PostgreSQL =>
            "update tblartistrating set rating=@rating WHERE artist_id=@artistid AND user_id=@userid",
        _ => string.Empty
    };

    /// <summary>
    /// Same columns as UpdateArtistInfo plus ArtistPicturePath, with all-lowercase parameter names
    /// instead of the mixed-case names UpdateArtistInfo uses.
    /// </summary>
    public static string UpdateArtistInfoWithPicture(DatabaseTypes database) => database switch
    {
        DatabaseTypes.SQLite or DatabaseTypes.SQLServer or DatabaseTypes.MySQL or DatabaseTypes.PostgreSQL =>
            "UPDATE tblArtists SET Country_id = @countryid, Biography = @biography, Formed = @formed, Disbanded = @disbanded, ArtistUrl = @artisturl, BornName = @bornname, IsArtist = @isartist, FormedDate = @formeddate, DisbandedDate = @disbandeddate, HasBiography = @hasbiography, ArtistSortOrder = @artistsortorder, ArtistPicturePath = @artistpicturepath WHERE artist_id=@artistid",
        _ => string.Empty
    };

    /// <summary>
    /// Removes every tblID row for an (IDType, ReferenceID) pair. Running it before CreateTblId
    /// with the same pair leaves one mapping for that pair.
    /// </summary>
    public static string DeleteFromTblId(DatabaseTypes database) => database switch
    {
        DatabaseTypes.SQLite or DatabaseTypes.SQLServer or DatabaseTypes.MySQL or DatabaseTypes.PostgreSQL =>
            "DELETE FROM tblID WHERE IDType=@idtype AND ReferenceID=@referenceid",
        _ => string.Empty
    };

    /// <summary>
    /// Plain insert with no existence check. Repeating it for the same pair adds another row unless
    /// DeleteFromTblId runs first.
    /// </summary>
    public static string CreateTblId(DatabaseTypes database) => database switch
    {
        DatabaseTypes.SQLite or DatabaseTypes.SQLServer or DatabaseTypes.MySQL or DatabaseTypes.PostgreSQL =>
            "INSERT INTO tblID (IDType, ID, ReferenceID) VALUES (@idtype, @id, @referenceid)",
        _ => string.Empty
    };

    /// <summary>
    /// Sets only the name and sort order and returns no id; GetArtistId finds the new Artist_ID by
    /// name.
    /// </summary>
    public static string CreateArtist(DatabaseTypes database) => database switch
    {
        DatabaseTypes.SQLite or DatabaseTypes.SQLServer or DatabaseTypes.MySQL or DatabaseTypes.PostgreSQL =>
            "INSERT INTO tblArtists (ArtistName, ArtistSortOrder) VALUES (@artistname, @artistsortorder)",
        _ => string.Empty
    };

    /// <summary>
    /// Creates the per-user rating row that SetArtistFavourite and UpdateArtistRating need, because
    /// both only update existing rows.
    /// </summary>
    public static string CreateArtistRating(DatabaseTypes database) => database switch
    {
        DatabaseTypes.SQLite or DatabaseTypes.SQLServer or DatabaseTypes.MySQL or DatabaseTypes.PostgreSQL =>
            "INSERT INTO tblArtistRating (Artist_Id, User_Id, Rating) VALUES (@artistid, @userid, @rating)",
        _ => string.Empty
    };

    /// <summary>
    /// Update tblArtist_x_Detail artistsortorder by artist_id.
    /// </summary>
    public static string UpdateTblArtistXDetailSortOrder(DatabaseTypes database) => database switch
    {
        DatabaseTypes.SQLite or DatabaseTypes.SQLServer or DatabaseTypes.MySQL or DatabaseTypes.PostgreSQL =>
            "UPDATE tblArtist_x_Detail SET ArtistSortOrder=@newsortorder WHERE Artist_ID=@artistid",
        _ => string.Empty
    };

    /// <summary>
    /// Same statement as GetDetailIdsForArtist, differing only in identifier case.
    /// </summary>
    public static string GetDetailIdsFromArtistXDetailByArtistId(DatabaseTypes database) => database switch
    {
        DatabaseTypes.SQLite or DatabaseTypes.SQLServer or DatabaseTypes.MySQL or DatabaseTypes.PostgreSQL =>
            "SELECT Detail_ID FROM tblArtist_x_Detail WHERE Artist_ID=@artistid",
        _ => string.Empty
    };
}
