/*
 * Provides the queries that recompute an album's summary: reading subtitles, name, path, album
 * artists and sort orders from its tracks, counting subtracks and parent tracks, aggregating
 * totals for one user, then writing the results to tblAlbums and tblAlbumRating or deleting the
 * album. Every query is keyed by @albumid; the precalc and the rating update also take @userid.
 */
namespace Helium.Dal.Core.Repositories.Sql
{
    public static class AlbumSummaryUpdaterSqlRepository
    {
        public static string GetAlbumSubtitleForAlbum()
        {
            // DISTINCT applies to the pair of columns, so a two-disc album whose discs carry
            // different subtitles yields two rows, ordered by current_cd.
            return "SELECT DISTINCT albumsubtitle, current_cd FROM tblDetail WHERE Album_ID = @albumid ORDER BY current_cd";
        }

        public static string GetAlbumNameFromDetail()
        {
            // MAX folds differing Album values among the album's tracks into one name; with no
            // tracks the query still returns one row holding NULL.
            return "SELECT MAX(tblDetail.Album) FROM tblDetail WHERE tblDetail.Album_ID = @albumid";
        }

        public static string GetTrackCountForSubtrackAlbum()
        {
            // Counts only subtrack rows, those that have a Parent_Detail_ID.
            return "SELECT COUNT(detail_id) FROM tblDetail WHERE Album_ID=@albumid and Parent_Detail_ID IS NOT NULL";
        }

        public static string GetParentTrackCountForSubtrackAlbum()
        {
            // Counts rows whose MixMaster is not 1; rows with MixMaster NULL are left out as well,
            // because NULL<>1 is not true in SQL.
            return "SELECT COUNT(detail_id) FROM tblDetail WHERE Album_ID=@albumid and MixMaster<>1";
        }

        public static string CalculateAlbumPath()
        {
            // Returns one row per distinct track path, sorted; an album whose tracks all share one
            // folder yields a single row.
            return "SELECT DISTINCT tblDetail.path " +
                "FROM   tblAlbums INNER JOIN tblDetail ON tblAlbums.Album_ID = tblDetail.Album_ID " +
                "WHERE   tblAlbums.Album_ID=@albumid " +
                "ORDER BY tblDetail.path;";
        }

        public static string IsVariousArtistsAlbumArtist()
        {
            // NULL and empty AlbumArtist values are filtered out, so more than one returned row
            // means the tracks carry different album artists.
            return "SELECT DISTINCT tblDetail.AlbumArtist FROM tblDetail WHERE (tblDetail.Album_ID=@albumid) " +
                "AND (tblDetail.AlbumArtist IS NOT NULL) AND (tblDetail.AlbumArtist <> '');";
        }

        public static string IsVariousArtists()
        {
           // Looks only at the artist at OrderNumber 1 of each track; the number of distinct names
           // returned is the number of different first artists on the album.
           return "SELECT DISTINCT tblArtist_x_Detail.artist FROM tblDetail INNER JOIN tblArtist_x_Detail ON tblArtist_x_Detail.Detail_ID = tblDetail.Detail_ID " +
                "WHERE (tblDetail.Album_ID=@albumid) AND (tblArtist_x_Detail.OrderNumber=1) ;";
        }

        public static string GetAlbumArtistSortOrder()
        {
            // DISTINCT can return several sort orders when the album's tracks disagree; the caller
            // has to choose among them.
            return "SELECT DISTINCT tblDetail.AlbumArtistSortOrder FROM tblDetail INNER JOIN tblArtist_x_Detail ON tblArtist_x_Detail.Detail_ID = tblDetail.Detail_ID " +
                "WHERE (tblDetail.Album_ID=@albumid) AND (tblArtist_x_Detail.OrderNumber=1)";
        }

        public static string GetArtistSortOrder()
        {
            return "SELECT DISTINCT tblArtist_x_Detail.ArtistSortOrder FROM tblDetail INNER JOIN tblArtist_x_Detail ON tblArtist_x_Detail.Detail_ID = tblDetail.Detail_ID " +
                "WHERE (tblDetail.Album_ID=@albumid) AND (tblArtist_x_Detail.OrderNumber=1) ;";
        }

        public static string DeleteAlbum()
        {
            return "DELETE FROM tblAlbums WHERE Album_ID=@albumid";
        }

        public static string AlbumSummaryUpdateItem()
        {
            // Writes all summary fields in one statement, so every listed parameter must be bound,
            // including values that have not changed.
            return "UPDATE tblAlbums " +
                "SET " +
                "  TotalItems = @totalitems, " +
                "  TotalSize = @totalsize, " +
                "  TotalLength = @totallength, " +
                "  AlbumArtist = @albumartist, " +
                "  ReleaseType = @releasetype, " +
                "  TotalCDs = @totalcds, " +
                "  PartOfSeries = @partofseries, " +
                "  ReleaseYear = @releaseyear, " +
                "  AlbumSortorder = @albumsortorder, " +
                "  AlbumSubtitle = @albumsubtitle, " + 
                "  AlbumLabel = @albumlabel, " + 
                "  ArtistSortOrder = @artistsortorder, " +
                "  AlbumPath = @albumpath, " +
                "  AlbumVersion = @albumversion, " +
                "  RecYear = @recyear, " +
                "  AddedDate = @addeddate, " +
                "  IsVa = @isva, " +
                "  AlbumName = @albumname, " +
                "  ItemType= @itemtype " +
                "WHERE " +
                "  (Album_ID=@albumid);";
        }

        public static string GetAlbumSummaryPrecalc()
        {
            // Aggregates only top-level tracks (Parent_detail_id NULL) joined to @userid's
            // ratings; the inner join drops tracks with no rating row for that user, so TotalItems
            // counts rated tracks only, and no matching tracks means no row at all.
            // filesize/1048576.0 divides in floating point, so a filesize of 10485760 adds 10.0 to
            // TotalSize. Text columns use MAX to pick one value when tracks differ.
            return @"SELECT
                tblAlbums.Album_ID, 
                Avg(tblRating.rating) AS AvgRating, 
                Max(tblDetail.total_cds) AS total_cds, 
                Max(tblDetail.PartOfSeries) AS PartOfSeries, 
                Max(tblDetail.relyear) AS relyear, 
                Max(tblDetail.releasetype) AS releasetype, 
                Max(tblDetail.albumsortorder) AS albumsortorder, 
                Count(tblDetail.Detail_ID) AS TotalItems, 
                Sum(tblDetail.songlength) AS TotalLength, 
                Sum(tblDetail.filesize/1048576.0) AS TotalSize, 
                Max(tblDetail.publisher) AS publisher, 
                Max(tblDetail.recyear) AS recyear, 
                tblAlbums.albumartist AS albumartist, 
                Max(tblDetail.artist) AS artist, 
                Max(tblDetail.artistsortorder) AS artistsortorder, 
                Max(tblDetail.albumartist) AS albumartist2, 
                tblAlbums.AlbumName, 
                Max(tblDetail.mixmaster) AS mixmaster, 
                Max(tblDetail.path) AS AlbumPath, 
                Max(tblDetail.TotalArtists) AS TotalArtists, 
                Max(tblDetail.albumversion) as AlbumVersion,
                tblAlbums.AddedDate 
            FROM 
                (tblAlbums INNER JOIN tblDetail ON tblAlbums.Album_ID = tblDetail.Album_ID) 
            INNER JOIN tblRating ON tblDetail.Detail_ID = tblRating.Detail_ID 
            WHERE 
                (tblAlbums.Album_ID=@albumid) AND (tblRating.User_ID = @userid) AND (tblDetail.Parent_detail_id is null) 
            GROUP BY 
                tblAlbums.Album_ID, tblAlbums.AlbumName, tblAlbums.albumartist, tblAlbums.AddedDate;";
        }

        public static string AlbumSummaryRatingUpdate()
        {
            // Changes only an existing rating row for the album and user; if none exists, no row
            // is updated.
            return "UPDATE tblAlbumRating " +
                "SET rating = @rating " +
                "WHERE Album_ID = @albumid AND User_ID = @userid";
        }
    }
}
