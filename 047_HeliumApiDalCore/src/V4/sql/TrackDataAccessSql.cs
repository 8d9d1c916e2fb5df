/*
 * Builds SQL text for track reads and writes against tblDetail and its link tables. Every method
 * only returns a string; the caller binds the @-named parameters and executes it. Full-row reads
 * share the _baseFieldsSql column list and the join of tblDetail, tblAlbums and tblRating, so they
 * return the same leading columns in the same order. ID-list queries return only Detail_ID, for
 * the caller to load afterwards. Per-user data sits in tblRating and tblHistory, keyed by User_ID.
 * Most writes also set isdirty = 1 on the row they change.
 */
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using JetBrains.Annotations;

namespace Helium.Api.Dal.Core.V4.sql
{
    [PublicAPI]
    public static class TrackDataAccessSql
    {
        public static string GetAll()
        {
            return $"SELECT {_baseFieldsSql} FROM (tblDetail INNER JOIN tblAlbums ON tblAlbums.Album_ID = tblDetail.Album_ID) INNER JOIN tblRating ON tblDetail.Detail_ID = tblRating.Detail_ID WHERE tblRating.User_ID = @userid";
        }

        public static string GetLyrics()
        {
            return "SELECT lyrics FROM tblLyrics WHERE detail_id=@detailid";
        }

        public static string GetIsSubtrack()
        {
            return "SELECT parent_detail_id FROM tblDetail WHERE detail_id=@detailid";
        }

        public static string GetSubtrackOffsets()
        {
            return "SELECT songoffset, songlength FROM tblDetail WHERE detail_id=@detailid";
        }

        /// <summary>
        /// Returns only the stored Definition text of one smart playlist. Turning it into track ids
        /// is left to the caller.
        /// </summary>
        public static string GetIdListBySmartPlaylist()
        {
            return "SELECT Definition FROM tblSmps WHERE smp_id=@smpid";
        }

        public static string GetByPlayedDate()
        {
            return "\r\n                select tbldetail.detail_id\r\n                FROM tblDetail \r\n                INNER JOIN tblRating ON tblDetail.Detail_ID = tblRating.Detail_ID \r\n                INNER JOIN tblArtist_x_Detail ON tblDetail.Detail_ID = tblArtist_x_Detail.Detail_ID \r\n                INNER JOIN tblGenre_x_Detail ON tblDetail.Detail_ID = tblGenre_x_Detail.Detail_ID \r\n                INNER JOIN tblGenres ON tblGenre_x_Detail.Genre_ID = tblGenres.Genre_ID \r\n                INNER JOIN tblHistory ON tblDetail.Detail_ID = tblHistory.Detail_ID \r\n                WHERE (tblArtist_x_Detail.OrderNumber = 1) AND (tblDetail.Parent_Detail_ID IS NULL) AND (tbldetail.mixmaster IS NULL OR tbldetail.mixmaster=0) AND \r\n                (tblRating.User_ID=@userid) \r\n                AND (tblHistory.PlayedDate BETWEEN @startdate AND @enddate)\r\n                ORDER BY tblHistory.PlayedDate, tblDetail.Album_ID, tblDetail.Album, tblDetail.current_cd, tblDetail.current_track\r\n        ";
        }

        /// <summary>
        /// Has the same filters as GetByPlayedDate, but the date range applies to the album's
        /// AddedDate. Results are ordered by that date, then by disc and track position.
        /// </summary>
        public static string GetByAddedDate()
        {
            return "\r\n                select tbldetail.detail_id\r\n                FROM tblDetail\r\n                INNER JOIN tblRating ON tblDetail.Detail_ID = tblRating.Detail_ID\r\n                INNER JOIN tblArtist_x_Detail ON tblDetail.Detail_ID = tblArtist_x_Detail.Detail_ID\r\n                INNER JOIN tblGenre_x_Detail ON tblDetail.Detail_ID = tblGenre_x_Detail.Detail_ID\r\n                INNER JOIN tblGenres ON tblGenre_x_Detail.Genre_ID = tblGenres.Genre_ID\r\n                INNER JOIN tblAlbums ON tblDetail.Album_ID = tblAlbums.Album_ID\r\n                WHERE (tblArtist_x_Detail.OrderNumber = 1) AND (tblDetail.Parent_Detail_ID IS NULL) AND (tbldetail.mixmaster IS NULL OR tbldetail.mixmaster=0) AND\r\n                (tblRating.User_ID=@userid)\r\n                AND (tblAlbums.AddedDate BETWEEN @startdate AND @enddate)\r\n                ORDER BY tblAlbums.AddedDate, tblDetail.Album_ID, tblDetail.Album, tblDetail.current_cd, tblDetail.current_track\r\n        ";
        }

        public static string GetIdListByPublisher()
        {
            return "\r\n                SELECT tblDetail.Detail_ID \r\n                FROM tblDetail \r\n                INNER JOIN tblLabels_x_Detail ON tblLabels_x_Detail.Detail_ID = tblDetail.Detail_ID\r\n                WHERE tblLabels_x_Detail.Label_ID = @labelid\r\n        ";
        }

        public static string GetIdListByArtist()
        {
            return "SELECT tblDetail.Detail_ID FROM tblDetail INNER JOIN tblArtist_x_Detail ON tblDetail.Detail_ID = tblArtist_x_Detail.Detail_ID WHERE tblArtist_x_Detail.Artist_ID = @artistid";
        }

        public static string GetIdListByYear()
        {
            return "SELECT Detail_ID FROM tblDetail WHERE relyear = @year ";
        }

        public static string GetIdListByVolume()
        {
            return "SELECT tblDetail.Detail_ID FROM tblArtist_x_Detail INNER JOIN tblDetail ON tblArtist_x_Detail.Detail_ID = tblDetail.Detail_ID INNER JOIN tblGenre_x_Detail ON tblDetail.Detail_ID = tblGenre_x_Detail.Detail_ID INNER JOIN tblGenres ON tblGenre_x_Detail.Genre_ID = tblGenres.Genre_ID INNER JOIN tblRating ON tblDetail.Detail_ID = tblRating.Detail_ID INNER JOIN tblvolume_x_detail ON tbldetail.detail_id = tblvolume_x_detail.detail_id WHERE tblvolume_x_detail.volume_id= @volid AND (tbldetail.mixmaster IS NULL OR tbldetail.mixmaster= 0) AND tblRating.user_id=@userid ";
        }

        public static string GetIdListByFavourite()
        {
            return "SELECT tblDetail.Detail_id FROM tblDetail INNER JOIN tblRating ON tblDetail.detail_id = tblrating.detail_id WHERE tblrating.isfavourite=1 and tblrating.user_id=@userid";
        }

        public static string GetIdListByRating()
        {
            return "SELECT tblDetail.Detail_ID FROM tblDetail INNER JOIN tblRating ON tblDetail.Detail_ID = tblRating.Detail_ID WHERE tblRating.Rating = @rating AND tblRating.User_id = @userid";
        }

        public static string GetIdListByGenre()
        {
            return "SELECT tblDetail.Detail_ID FROM tblDetail INNER JOIN tblGenre_x_Detail ON tblDetail.Detail_ID = tblGenre_x_Detail.Detail_ID WHERE tblGenre_x_Detail.Genre_ID = @genreid ";
        }

        public static string GetByExpression()
        {
            return "SELECT tblDetail.Detail_ID \r\n            FROM tblArtist_x_Detail \r\n            INNER JOIN tblDetail ON tblArtist_x_Detail.Detail_ID = tblDetail.Detail_ID \r\n            INNER JOIN tblGenre_x_Detail ON tblDetail.Detail_ID = tblGenre_x_Detail.Detail_ID \r\n            INNER JOIN tblGenres ON tblGenre_x_Detail.Genre_ID = tblGenres.Genre_ID \r\n            INNER JOIN tblRating ON tblDetail.Detail_ID = tblRating.Detail_ID \r\n            WHERE \r\n                (tblRating.User_ID=@userid) AND (\r\n                    (tblDetail.artist LIKE @expr) OR \r\n                    (tblDetail.albumartist LIKE @expr) OR \r\n                    (tblDetail.album LIKE @expr) OR \r\n                    (tblDetail.title LIKE @expr) OR \r\n                    (tblDetail.subtitle LIKE @expr) OR \r\n                    (tblDetail.remix LIKE @expr) \r\n                ) \r\n            ORDER BY tblDetail.title, tblDetail.artist ";
        }

        /// <summary>
        /// Only updates the counter and LastPlayed in tblDetail. Recording the play per user is a
        /// separate step done by InsertPlayCounterInHistory.
        /// </summary>
        public static string UpdatePlayCounterInDetail()
        {
            return "UPDATE tblDetail SET PlayCounter = PlayCounter + 1, LastPlayed = @lastplayed, isdirty = 1 WHERE Detail_ID = @detailid";
        }

        /// <summary>
        /// Writes one history row per play. GetByPlayedDate, GetByPlayedRange and
        /// GetHistoryForAlbumTracks read these rows.
        /// </summary>
        public static string InsertPlayCounterInHistory()
        {
            return "INSERT INTO tblHistory (Detail_ID, PlayedDate, User_ID) Values (@detailid, @playeddate, @userid)";
        }

        /// <summary>
        /// This is an UPDATE, so it changes nothing if the user has no tblRating row for the track.
        /// Unlike SetRating, it does not set isdirty.
        /// </summary>
        public static string SetFavourite()
        {
            return "UPDATE tblRating SET isfavourite = @isfavourite WHERE Detail_ID=@detailid AND User_ID=@userid";
        }

        public static string SetBpm()
        {
            return "UPDATE tblDetail SET bpm=@bpm, isdirty=1 WHERE Detail_ID=@detailid";
        }

        public static string SetRating()
        {
            return "UPDATE tblRating SET Rating = @rating, isdirty = 1 WHERE Detail_ID = @detailid AND User_ID = @userid";
        }

        /// <summary>
        /// Ordering by Detail_ID then OrderNumber keeps each track's artists together and in credit
        /// order. A reader can then group consecutive rows per track.
        /// </summary>
        public static string GetMultipleArtists2()
        {
            return "SELECT Detail_ID, Artist_ID, ArtistFunction, artist FROM tblArtist_x_Detail ORDER BY Detail_ID, OrderNumber";
        }

        /// <summary>
        /// Has the same ordering as GetMultipleArtists2, but also returns OrderNumber, and the
        /// columns come in a different order.
        /// </summary>
        public static string GetMultipleArtists()
        {
            return "SELECT Artist_ID, Detail_ID, artist, ArtistFunction, OrderNumber FROM tblArtist_x_Detail ORDER BY Detail_ID, OrderNumber";
        }

        public static string GetRatings()
        {
            return "SELECT DISTINCT Rating FROM tblRating WHERE User_ID=@userid ORDER BY Rating DESC";
        }

        public static string GetFilePath()
        {
            return "SELECT path, filename FROM tblDetail WHERE Detail_ID = @detailid";
        }

        public static string GetByParent()
        {
            return $"SELECT {_baseFieldsSql} FROM (tblDetail INNER JOIN tblAlbums ON tblAlbums.Album_ID = tblDetail.Album_ID) INNER JOIN tblRating ON tblDetail.Detail_ID = tblRating.Detail_ID WHERE tblDetail.Parent_Detail_ID = @parentid AND tblRating.User_ID = @userid ";
        }

        public static string GetSimple()
        {
            return $"SELECT {_baseFieldsSql} FROM (tblDetail INNER JOIN tblAlbums ON tblAlbums.Album_ID = tblDetail.Album_ID) INNER JOIN tblRating ON tblDetail.Detail_ID = tblRating.Detail_ID WHERE tblDetail.Detail_ID = @detailid ";
        }

        /// <summary>
        /// Appends the entry columns after the base fields, so those four start right after
        /// tblAlbums.ReleaseYear. The OrderNumber = 1 join yields one row per entry for tracks that
        /// have a first-credited artist. Results follow the playlist's Order_ID.
        /// </summary>
        public static string GetByPlaylist()
        {
            return "SELECT " +
                _baseFieldsSql +
                ", tblEntries.Playlist_ID, tblEntries.Order_ID, tblEntries.Entry_ID, tblEntries.Manual FROM ((tblAlbums INNER JOIN (tblDetail INNER JOIN tblArtist_x_Detail ON tblDetail.Detail_ID = tblArtist_x_Detail.Detail_ID) ON tblAlbums.Album_ID = tblDetail.Album_ID) INNER JOIN tblEntries ON tblDetail.Detail_ID = tblEntries.Detail_ID) INNER JOIN tblRating ON tblDetail.Detail_ID = tblRating.Detail_ID WHERE (((tblArtist_x_Detail.OrderNumber)=1) AND ((tblEntries.Playlist_ID)=@playlistid)) AND (tblRating.User_ID = @userid) ORDER BY tblEntries.Order_ID;";
        }

        public static string GetByArtist()
        {
            // No space is written before FROM. The query relies on _baseFieldsSql ending with a
            // space. Get and Search rely on the same thing.
            return $"SELECT {_baseFieldsSql}FROM tblArtists INNER JOIN tblArtist_x_Detail ON tblArtists.Artist_ID = tblArtist_x_Detail.Artist_ID INNER JOIN tblDetail ON tblArtist_x_Detail.Detail_ID = tblDetail.Detail_ID INNER JOIN tblAlbums ON tblAlbums.Album_ID = tblDetail.Album_ID INNER JOIN tblRating ON tblDetail.Detail_ID = tblRating.Detail_ID WHERE (tblArtists.ArtistName = @artistname) AND (tblRating.User_ID = @userid) ";
        }

        public static string GetByAlbum()
        {
            return $"SELECT {_baseFieldsSql} FROM (tblDetail INNER JOIN tblAlbums ON tblAlbums.Album_ID = tblDetail.Album_ID) INNER JOIN tblRating ON tblDetail.Detail_ID = tblRating.Detail_ID WHERE tblAlbums.Album_ID = @albumid AND tblRating.User_ID = @userid ORDER BY tblDetail.current_cd, tblDetail.path, tblDetail.current_track, tblDetail.filename ";
        }

        /// <summary>
        /// The column list is shared by every full-row track query, so callers can read these
        /// columns by position. Adding, removing or reordering a column changes all of those result
        /// shapes together. The trailing space must stay.
        /// </summary>
        static readonly string _baseFieldsSql = "tblDetail.Detail_ID, tblDetail.path, " +
                                                "       tblDetail.filename, " +
                                                "     tblDetail.artist, " +
                                                "    tblDetail.title, tblDetail.subtitle, " +
                                                " tblDetail.remix, " +
                                                "      tblDetail.recyear, " +
                                                "      tblDetail.songlength, tblDetail.Parent_Detail_ID, tblDetail.genre, " +
                                                "    tblDetail.bitrate, " +
                                                "    tblDetail.TotalArtists, " +
                                                " tblDetail.ItemType, " +
                                                "  tblDetail.filesize, tblDetail.mixmaster, tblDetail.current_cd, " +
                                                " tblDetail.current_track, " +
                                                "tblDetail.total_cds, " +
                                                " tblDetail.bpm, tblDetail.custom1, " +
                                                "  tblDetail.custom2, " +
                                                "    tblDetail.custom3, " +
                                                "      tblDetail.custom4,    tblDetail.custom5, tblDetail.custom6, " +
                                                "  tblDetail.custom7, " +
                                                "    tblDetail.custom8, " +
                                                "      tblDetail.custom9,    tblDetail.custom10, tblRating.rating,    tblRating.isfavourite, " +
                                                "tblDetail.songoffset, " +
                                                "   tblDetail.lang, tblAlbums.Album_ID,  tblAlbums.AlbumName, " +
                                                "  tblAlbums.Releasetype, " +
                                                "  tblAlbums.ReleaseYear ";

        public static string GetByRootPath()
        {
            return $"SELECT {_baseFieldsSql} FROM (tblDetail INNER JOIN tblAlbums ON tblAlbums.Album_ID = tblDetail.Album_ID) INNER JOIN tblRating ON tblDetail.Detail_ID = tblRating.Detail_ID WHERE tblDetail.Path LIKE @path";
        }

        public static string GetIdListByArtistAndTitle()
        {
            return "SELECT Detail_ID FROM tblDetail WHERE tblDetail.artist LIKE @artist AND tblDetail.title LIKE @title ";
        }

        public static string GetIdListByFolder()
        {
            return "SELECT Detail_ID FROM tblDetail WHERE Path = @path";
        }

        public static string Get()
        {
            return $"SELECT {_baseFieldsSql}FROM (tblDetail INNER JOIN tblAlbums ON tblAlbums.Album_ID = tblDetail.Album_ID) INNER JOIN tblRating ON tblDetail.Detail_ID = tblRating.Detail_ID WHERE tblDetail.Detail_ID = @detailid AND tblRating.User_ID = @userid ";
        }

        public static string GetIdListByCustomSearch(string @field)
        {
            // Removes every character outside letters, digits and underscore, and treats null as
            // empty. For example, "custom1" stays "custom1" and "my-field" becomes "myfield".
            var column = Regex.Replace(@field ?? string.Empty, "[^A-Za-z0-9_]", string.Empty);
            return $"SELECT Detail_ID FROM tblDetail WHERE tblDetail.{column} = @value";
        }

        public static string GetIdListSearchTitle()
        {
            return "SELECT Detail_ID FROM tblDetail WHERE tblDetail.title LIKE @title OR tblDetail.subtitle LIKE @title OR tblDetail.remix LIKE @title";
        }

        public static string GetIdListSearchArtist()
        {
            return "SELECT Detail_ID FROM tblDetail WHERE tblDetail.artist LIKE @artist";
        }

        public static string GetIdListSearchAlbum()
        {
            return "SELECT Detail_ID FROM tblDetail WHERE tblDetail.album LIKE @album OR tblDetail.AlbumSubtitle LIKE @album";
        }

        public static string Search()
        {
            return $"SELECT {_baseFieldsSql}FROM (tblDetail INNER JOIN tblAlbums ON tblAlbums.Album_ID = tblDetail.Album_ID) INNER JOIN tblRating ON tblDetail.Detail_ID = tblRating.Detail_ID WHERE tblDetail.title LIKE @expr OR tblDetail.subtitle LIKE @expr OR tblDetail.remix LIKE @expr";
        }

        /// <summary>
        /// whereClause is inserted as given, inside parentheses. That way an OR inside it stays
        /// combined with the user filter by AND. Any parameters it names must be bound by the
        /// caller.
        /// </summary>
        public static string ComplexSearch(string whereClause)
        {
            return "\r\n                SELECT tblDetail.Detail_ID \r\n                FROM tblArtist_x_Detail \r\n                INNER JOIN tblDetail ON tblArtist_x_Detail.Detail_ID = tblDetail.Detail_ID \r\n                INNER JOIN tblGenre_x_Detail ON tblDetail.Detail_ID = tblGenre_x_Detail.Detail_ID \r\n                INNER JOIN tblGenres ON tblGenre_x_Detail.Genre_ID = tblGenres.Genre_ID \r\n                INNER JOIN tblRating ON tblDetail.Detail_ID = tblRating.Detail_ID \r\n                WHERE tblRating.User_ID = @userid  AND (" + whereClause + ") ORDER BY tblDetail.title, tblDetail.artist ";
        }

        // Queries of the current ITrackDataAccess members; values are passed as parameters.

        public static string GetArtistIdsForTrack()
        {
            return "SELECT Artist_ID FROM tblArtist_x_Detail WHERE Detail_ID = @detailid AND Artist_ID IS NOT NULL ORDER BY OrderNumber";
        }

        public static string GetByPlayedRange()
        {
            // Uses a half-open range: a play at @enddate is excluded. Grouping by Detail_ID
            // returns each track once, even if it was played several times. Tracks are ordered by
            // their first play inside the range.
            return "SELECT tblHistory.Detail_ID FROM tblHistory WHERE tblHistory.User_ID = @userid AND tblHistory.PlayedDate >= @startdate AND tblHistory.PlayedDate < @enddate GROUP BY tblHistory.Detail_ID ORDER BY MIN(tblHistory.PlayedDate)";
        }

        public static string GetByAddedRange()
        {
            // Uses the same half-open AddedDate range as GetByPlayedRange. Only top-level tracks
            // are kept, and there is no per-user filter.
            return "SELECT tblDetail.Detail_ID FROM tblDetail INNER JOIN tblAlbums ON tblDetail.Album_ID = tblAlbums.Album_ID WHERE tblDetail.Parent_Detail_ID IS NULL AND tblAlbums.AddedDate >= @startdate AND tblAlbums.AddedDate < @enddate ORDER BY tblAlbums.AddedDate, tblDetail.Album_ID, tblDetail.current_cd, tblDetail.current_track";
        }

        public static string GetIdListByAlbumLetter()
        {
            // @letter is used directly as a LIKE pattern, so the caller includes the wildcard, for
            // example "A%". The artist and title letter queries work the same way.
            return "SELECT Detail_ID FROM tblDetail WHERE album LIKE @letter ORDER BY album, current_cd, current_track";
        }

        public static string GetIdListByArtistLetter()
        {
            return "SELECT Detail_ID FROM tblDetail WHERE artist LIKE @letter ORDER BY artist, title";
        }

        public static string GetTitles()
        {
            return "SELECT title FROM tblDetail WHERE title IS NOT NULL ORDER BY title";
        }

        public static string GetDistinctTitlesByLetter()
        {
            return "SELECT DISTINCT title FROM tblDetail WHERE title LIKE @letter ORDER BY title";
        }

        public static string GetIdListByTitleLetter()
        {
            return "SELECT Detail_ID FROM tblDetail WHERE title LIKE @letter ORDER BY title, artist";
        }

        public static string GetIdListByTitle()
        {
            return "SELECT Detail_ID FROM tblDetail WHERE title = @title ORDER BY artist";
        }

        public static string GetIdListByReleaseType()
        {
            return "SELECT Detail_ID FROM tblDetail WHERE releasetype = @releasetype ORDER BY Album_ID, current_cd, current_track";
        }

        public static string GetIdListBySeries()
        {
            return "SELECT Detail_ID FROM tblDetail WHERE PartOfSeries = @series ORDER BY Album_ID, current_cd, current_track";
        }

        public static string GetIdListByInitialKey()
        {
            return "SELECT Detail_ID FROM tblDetail WHERE tkey = @initialkey ORDER BY artist, title";
        }

        public static string GetIdListByTemperature()
        {
            // Uses a half-open range. With @from = 20 and @to = 40, a track at 20 is included and
            // a track at 40 is not, so neighbouring bands do not overlap.
            return "SELECT Detail_ID FROM tblDetail WHERE temperature >= @from AND temperature < @to ORDER BY artist, title";
        }

        public static string GetIdListByTemperatureAndYear()
        {
            return "SELECT Detail_ID FROM tblDetail WHERE temperature >= @from AND temperature < @to AND relyear = @year ORDER BY artist, title";
        }

        public static string GetMultipleGenres()
        {
            // Ordering by Detail_ID then the link's primary key keeps each track's genres
            // contiguous and in the order they were linked.
            return "SELECT tblGenre_x_Detail.Detail_ID, tblGenres.Genre_ID, tblGenres.GenreName FROM tblGenre_x_Detail INNER JOIN tblGenres ON tblGenres.Genre_ID = tblGenre_x_Detail.Genre_ID ORDER BY tblGenre_x_Detail.Detail_ID, tblGenre_x_Detail.GenreXDetailPK";
        }

        public static string SetTemperature()
        {
            return "UPDATE tblDetail SET temperature = @temperature, isdirty = 1 WHERE Detail_ID = @detailid";
        }

        public static string SetInitialKey()
        {
            return "UPDATE tblDetail SET tkey = @initialkey, isdirty = 1 WHERE Detail_ID = @detailid";
        }

        public static string GetLyricsId()
        {
            // GetLyricsId, UpdateLyrics and InsertLyrics together store lyrics. UpdateLyrics
            // changes no row when the track has no tblLyrics row yet, and InsertLyrics adds one.
            // SetHasLyrics keeps the flag in tblDetail in step.
            return "SELECT Lyrics_ID FROM tblLyrics WHERE Detail_ID = @detailid";
        }

        public static string UpdateLyrics()
        {
            return "UPDATE tblLyrics SET lyrics = @lyrics WHERE Detail_ID = @detailid";
        }

        public static string InsertLyrics()
        {
            return "INSERT INTO tblLyrics (Detail_ID, lyrics) VALUES (@detailid, @lyrics)";
        }

        public static string SetHasLyrics()
        {
            return "UPDATE tblDetail SET haslyrics = @haslyrics WHERE Detail_ID = @detailid";
        }

        public static string GetHistoryForAlbumTracks()
        {
            // Returns one row per played track of the album with the user's play count. Tracks
            // never played by the user do not appear.
            return "SELECT tblHistory.Detail_ID, COUNT(tblHistory.History_ID) FROM tblHistory INNER JOIN tblDetail ON tblDetail.Detail_ID = tblHistory.Detail_ID WHERE tblDetail.Album_ID = @albumid AND tblHistory.User_ID = @userid GROUP BY tblHistory.Detail_ID";
        }

        /// <summary>
        /// An UPDATE of tblDetail setting each given column from the parameter of the same name.
        /// </summary>
        public static string UpdateDetailColumns(IEnumerable<string> columns)
        {
            // Each column name is also used as its parameter name. For example, ["bpm", "title"]
            // gives "SET bpm = @bpm, title = @title, isdirty = 1". A comma always precedes
            // isdirty, so callers pass at least one column and bind each @column.
            return "UPDATE tblDetail SET " + string.Join(", ", columns.Select(c => $"{c} = @{c}")) + ", isdirty = 1 WHERE Detail_ID = @detailid";
        }

        public static string MarkDirty()
        {
            return "UPDATE tblDetail SET isdirty = 1 WHERE Detail_ID = @detailid";
        }

        public static string MarkRatingDirty()
        {
            return "UPDATE tblRating SET isdirty = 1 WHERE Detail_ID = @detailid AND User_ID = @userid";
        }

        public static string UpdateAlbumTracksColumn(string detailColumn)
        {
            // The column name is interpolated as given. Every track of the album gets the same
            // @value and is marked dirty.
            return $"UPDATE tblDetail SET {detailColumn} = @value, isdirty = 1 WHERE Album_ID = @albumid";
        }

        public static string UpdateAlbumColumn(string albumColumn)
        {
            return $"UPDATE tblAlbums SET {albumColumn} = @value WHERE Album_ID = @albumid";
        }

        public static string RecalculateAlbumArtist()
        {
            // Lists the distinct artists of the album's top-level tracks. The caller derives the
            // album artist from these rows.
            return "SELECT DISTINCT artist FROM tblDetail WHERE Album_ID = @albumid AND Parent_Detail_ID IS NULL";
        }
    }
}
