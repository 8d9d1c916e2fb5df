/*
 * Supplies SQL text for track, album, artist, genre, label, volume and lyrics work, with each
 * static method returning a string and touching no connection. Most statements name parameters
 * such as @detailid or @userid that the caller must bind. A few methods paste a caller-built
 * fragment, such as a WHERE condition, an IN list or a comparison operator, straight into the
 * text. Some statements work in pairs: the Ws selects read rows whose isdirty is set and the
 * matching ClearDirty updates reset it, and the hasLyrics flag passed to UpsertLyrics chooses
 * between insert and update.
 */
using Helium.Abstractions.Types;
using System.Collections.Generic;
using System.Linq;
using System.Text;

namespace Helium.App.Dal.Repositories.Sql;

public static class TrackViewSqlRepository
{
    /// <summary>
    /// Empty genre names are skipped, and results come back in alphabetical order.
    /// </summary>
    public static string GetGenres()
    {
        return "SELECT GenreName FROM tblGenres WHERE GenreName <> '' ORDER BY GenreName";
    }

    /// <summary>
    /// DISTINCT keeps one id per track even when the rating join yields several rows for it;
    /// whereArg must be a full condition.
    /// </summary>
    public static string GetTrackIds(string whereArg)
    {
        return "SELECT DISTINCT tblDetail.Detail_ID FROM tblDetail " +
               "INNER JOIN tblRating ON tblDetail.Detail_ID = tblRating.Detail_ID " +
               $"WHERE {whereArg}";
    }

    /// <summary>
    /// No rating join here, so tracks without any tblRating row are returned too.
    /// </summary>
    public static string GetTrackIdsNoWhere()
    {
        return "SELECT DISTINCT tblDetail.Detail_ID FROM tblDetail";
    }

    public static string SetTrackFavourite()
    {
        return "UPDATE tblRating SET isfavourite = @isfav WHERE detail_Id = @detailid AND user_id=@userid";
    }

    /// <summary>
    /// Ordered by Detail_Id, so all genre links of one track arrive as consecutive rows.
    /// </summary>
    public static string GetGenreMappings()
    {
        return "SELECT Detail_Id, Genre_Id FROM tblGenre_x_detail ORDER BY Detail_Id";
    }

    /// <summary>
    /// Sorted by track and then OrderNumber, so the artists of a track arrive in their stored
    /// order.
    /// </summary>
    public static string GetArtistMappings()
    {
        return "SELECT Detail_id, Artist_id, ArtistFunction, ArtistSortOrder FROM tblArtist_x_detail ORDER BY Detail_id, OrderNumber";
    }

    public static string GetArtistsForTrack()
    {
        return "SELECT Artist FROM tblArtist_x_detail WHERE detail_id=@detailid ORDER BY OrderNumber";
    }

    public static string UpdateBpmForTrack()
    {
        return "UPDATE tbldetail SET bpm=@newbpm WHERE detail_id=@detailid";
    }

    public static string UpdateTemperatureForTrack()
    {
        return "UPDATE tblDetail SET temperature=@temperature WHERE Detail_ID=@detailid";
    }

    public static string UpdateInitialKeyForTrack()
    {
        return "UPDATE tblDetail SET tkey=@newkey WHERE Detail_ID=@detailid";
    }

    public static string UpdateRatingForTrack()
    {
        return "UPDATE tblRating SET Rating=@rating WHERE Detail_ID=@detailid AND User_ID=@userid";
    }

    public static string GetRatingsForSubtrack()
    {
        return "SELECT Rating FROM tblRating WHERE detail_id IN (SELECT detail_id FROM tbldetail WHERE Parent_Detail_ID = @parentid) AND User_ID=@userid";
    }
    public static string UpdateMood()
    {
        return "UPDATE tblDetail SET mood=@mood WHERE Detail_ID=@detailid";
    }

    public static string GetRatingForTrack()
    {
        return "SELECT Rating FROM tblRating WHERE detail_id=@detailid AND User_ID=@userid";
    }

    public static string GetExistingArtists()
    {
        return "SELECT Artist_Id, ArtistName, ArtistSortOrder FROM tblArtists";
    }

    public static string BulkCreateAlbumRating()
    {
        return "INSERT INTO tblAlbumRating (Album_ID, User_Id, Rating) SELECT tblAlbums.Album_ID, @userid, 0 FROM tblAlbums WHERE tblAlbums.IsNew=1";
    }

    public static string InsertAlbumFields()
    {
        return "INSERT INTO tblAlbums (AlbumName, AlbumArtist, AlbumPath, AlbumPicturePath, IsNew) VALUES (@AlbumName, @AlbumArtist, @AlbumPath, @AlbumPicturePath, @IsNew)";
    }
    /// <summary>
    /// inStatement goes inside IN ( ) as it stands, so it must be a comma-separated list such as
    /// 3,7,9 or a list of parameter names.
    /// </summary>
    public static string UpdateAlbumIdForDetail(string inStatement)
    {
        return $"UPDATE tblDetail SET Album_ID = @albumid WHERE detail_id IN ({inStatement})";
    }

    public static string UpdateAlbumNameById()
    {
        return "UPDATE tblalbums SET albumname=@name WHERE Album_ID=@id";
    }

    public static string ClearIsNewAlbum()
    {
        return "UPDATE tblAlbums SET IsNew = @isnew";
    }
    /// <summary>
    /// Removes every genre link of one track in a single statement.
    /// </summary>
    public static string DeleteCrossGenre()
    {
        return "DELETE FROM tblGenre_x_Detail WHERE detail_id=@detailid";
    }

    public static string GetDetailArtistCrossReferences()
    {
        return "SELECT detail_id, artist FROM tblArtist_x_Detail";
    }

    public static string UpdateGainById()
    {
        return "UPDATE tblDetail SET track_gain=@trackgain, album_gain=@albumgain WHERE detail_id=@detailid";
    }

    public static string UpdateGainByIdSubtrack()
    {
        return "UPDATE tblDetail SET track_gain=@trackgain, album_gain=@albumgain WHERE parent_detail_id=@parentid";
    }

    /// <summary>
    /// parent_detail_id IS NULL limits the match to top-level rows, so subtracks that share the
    /// path and filename are not returned.
    /// </summary>
    public static string GetDetailIdByFilename()
    {
        return "SELECT Detail_ID FROM tblDetail WHERE Path=@path AND Filename=@filename AND parent_detail_id IS NULL";
    }

    public static string GetAlbumIdFromDetailId()
    {
        return "SELECT Album_ID FROM tblDetail WHERE detail_id=@detailid";
    }

    public static string GetPlayedHistory()
    {
        // Newest play comes first.
        return "SELECT PlayedDate FROM tblHistory WHERE Detail_id=@detailid AND User_ID=@userid ORDER BY PlayedDate DESC";
    }

    /// <summary>
    /// This query and GetLastPlayedForTrack filter on detail_id only, so they count and date plays
    /// across all users, unlike GetPlayedHistory.
    /// </summary>
    public static string GetPlayCounterForTrack()
    {
        return "select count(detail_id) from tblhistory where detail_id=@detailid";
    }

    public static string GetLastPlayedForTrack()
    {
        return "select max(PlayedDate) from tblhistory where detail_id=@detailid";
    }

    public static string GetArtistTracks()
    {
        return "select distinct tbldetail.detail_id  from tbldetail " +
               "inner join tblArtist_x_Detail on tblArtist_x_Detail.detail_id = tblDetail.detail_id " +
               "where tblartist_x_detail.artist_id=@artistid ";
    }

    public static string GetSearchResult()
    {
        return "SELECT tblDetail.detail_id " +
               "FROM tblDetail WHERE lower(tbldetail.artist) LIKE @term " +
               "OR lower(tbldetail.title) LIKE @term OR lower(tbldetail.subtitle) LIKE @term OR lower(tbldetail.remix) LIKE @term " +
               "OR lower(tbldetail.album) LIKE @term ";
    }

    public static string GetTrackStatisticsForAlbum()
    {
        return "select tbldetail.detail_id, count(tblhistory.detail_id) as cnt from tbldetail " +
               "inner join tblhistory on  tblhistory.detail_id = tbldetail.detail_id where tbldetail.Album_ID = @albumid " +
               "AND tblhistory.user_id=@userid group by tbldetail.detail_id order by cnt desc";
    }

    public static string TracksForGenres()
    {
        return "select tbldetail.detail_id from tbldetail " +
               "inner join tblgenre_x_detail on tblgenre_x_detail.detail_id = tbldetail.detail_id " +
               "inner join tblrating on tblrating.detail_id = tbldetail.detail_id " +
               "where tblgenre_x_detail.genre_id = @genreid and tblrating.user_id=@userid";
    }

    public static string TracksForGenreStyles()
    {
        return "select tbldetail.detail_id from tbldetail " +
               "inner join tblgenre_x_detail on tblgenre_x_detail.detail_id = tbldetail.detail_id " +
               "inner join tblrating on tblrating.detail_id = tbldetail.detail_id " +
               "inner join tblGenres on tblgenres.genre_id = tblGenre_x_Detail.genre_id " +
               "WHERE ((@styleid IS NULL AND tblgenres.genre_style_id IS NULL) OR(tblgenres.genre_style_id = @styleid)) AND tblrating.user_id = @userid";
    }

    public static string TracksForRelYear()
    {
        return "select tbldetail.detail_id from tbldetail " +
               "inner join tblrating on tblrating.detail_id = tbldetail.detail_id " +
               "where tbldetail.relyear = @relyear and tblrating.user_id=@userid";
    }

    public static string TracksForRelYearAndRecYear()
    {
        return "select tbldetail.detail_id from tbldetail " +
               "inner join tblrating on tblrating.detail_id = tbldetail.detail_id " +
               "where (tbldetail.relyear = @year OR tbldetail.recyear = @year) and tblrating.user_id=@userid";
    }

    /// <summary>
    /// Children are ordered by track number, then by songoffset within the same track.
    /// </summary>
    public static string SubtrackIdsFromParent()
    {
        return "SELECT detail_id FROM tblDetail WHERE parent_detail_id=@parentid ORDER BY current_track, songoffset";
    }

    /// <summary>
    /// Reads one user's ratings whose isdirty is set, together with path and filename. Run
    /// WsUpdatesClearDirtyRating only after these rows have been read, or they are lost.
    /// </summary>
    public static string WsUpdateRating()
    {
        return "SELECT tblDetail.Detail_ID, tblRating.Rating, tblDetail.path, tblDetail.filename "+
            "FROM tblDetail " +
            "INNER JOIN tblRating ON tblDetail.Detail_ID = tblRating.Detail_ID " +
            "WHERE User_ID=@userid AND tblRating.isdirty IS NOT NULL";
    }

    /// <summary>
    /// The detail dirty flag is not tied to a user, unlike the rating flag.
    /// </summary>
    public static string WsUpdatesBpm()
    {
        return "SELECT detail_id, path, filename, bpm, playcounter FROM tbldetail WHERE isdirty IS NOT NULL";
    }

    public static string WsUpdatesClearDirtyRating()
    {
        return "UPDATE tblRating SET isdirty=NULL WHERE User_ID=@userid AND isdirty IS NOT NULL";
    }

    /// <summary>
    /// Clearing before WsUpdatesBpm has read the rows would leave nothing for it to select.
    /// </summary>
    public static string WsUpdatesClearDirtyDetail()
    {
        return "UPDATE tblDetail SET isdirty=NULL WHERE isdirty IS NOT NULL";
    }

    public static string UpdateFilenameById()
    {
        return "UPDATE tblDetail SET path=@path, filename=@filename WHERE detail_id=@detailid";
    }

    public static string AllFilesInPath(string likeCommand)
    {
        return "SELECT path, filename, detail_id FROM tblDetail WHERE path " + likeCommand + " @path";
    }

    public static string UpdatePath()
    {
        return "UPDATE tblDetail SET path=@newpath where detail_id=@id";
    }

    public static string UpdateFiletypeAndItemType()
    {
        return "UPDATE tblDetail SET path=@path, filename=@filename, itemtype=@itemtype, bitrate=@bitrate, frequency=@frequency, vbr_cbr=@vbrcbr, filesize=@filesize, songlength=@songlength WHERE detail_id=@detailid";
    }

    public static string UpdateFiletypeAndItemTypeSubtrack()
    {
        return "UPDATE tblDetail SET path=@path, filename=@filename, itemtype=@itemtype, bitrate=@bitrate, frequency=@frequency, vbr_cbr=@vbrcbr, filesize=@filesize, songlength=@songlength WHERE parent_detail_id=@detailid";
    }

    public static string UpdateAlbumItemType()
    {
        return "UPDATE tblalbums SET itemtype=@itemtype WHERE Album_ID=@albumid";
    }
    public static string UpdateFileTypeById()
    {
        return "UPDATE tblDetail SET itemtype=@itemtype WHERE detail_id=@detailid";
    }

    public static string GetFilesByArtist()
    {
        return "select tbldetail.detail_id, tbldetail.path, tbldetail.filename from tbldetail " +
               "inner join tblartist_x_detail on tblartist_x_detail.detail_id = tbldetail.detail_id " +
               "where tblartist_x_detail.artist_id=@artistid";
    }


    public static string GetFilesByAlbum()
    {
        return "select tbldetail.detail_id, tbldetail.path, tbldetail.filename from tbldetail where Album_ID=@albumid";
    }


    public static string UpdateAlbumIdForDetailIds(string inStatement)
    {
        return $"UPDATE tblDetail SET Album_ID=@albumid WHERE detail_id IN ({inStatement})";
    }

    /// <summary>
    /// Changes the album text stored on each track row; UpdateAlbumNameById renames the tblAlbums
    /// row instead.
    /// </summary>
    public static string UpdateAlbumNameForDetailIds(string inStatement)
    {
        return $"UPDATE tblDetail SET album=@name WHERE detail_id IN ({inStatement})";
    }

    public static string UpdateAlbumArtistForDetailIds(string inStatement)
    {
        return $"UPDATE tblDetail SET albumartist=@name WHERE detail_id IN ({inStatement})";
    }
    public static string GetLabelTracks()
    {
        return "select tbldetail.detail_id  from tblDetail " +
               "inner join tblLabels_x_detail ON tblLabels_x_detail.detail_id = tbldetail.detail_id " +
               "where tblLabels_x_detail.label_id= @labelid";
    }

    public static string AddTrackToVolume()
    {
        return "INSERT INTO tblvolume_x_detail (detail_id,volume_id) VALUES (@detailid,@volume)";
    }

    public static string DeleteFromVolume()
    {
        return "DELETE FROM tblvolume_x_detail WHERE detail_id=@detailid";
    }

    public static string GetVolumeCache()
    {
        return "SELECT collection_id, name, parent_id, path FROM tblVolumes";
    }

    public static string GetVolumeDetailItems()
    {
        return "SELECT volume_id, detail_id FROM tblvolume_x_detail ORDER BY volume_id";
    }

    /// <summary>
    /// Because of the inner joins, a track with no lyrics row or no artist link returns no row at
    /// all. A track with several artists returns one row per artist.
    /// </summary>
    public static string GetExtraDataForTrack()
    {
        return "select tbldetail.quality, tblartists.biography, tbllyrics.lyrics " +
               "from tblartists " +
               "inner join tblartist_x_detail on tblartists.artist_id = tblartist_x_detail.artist_id " +
               "inner join tbldetail on tbldetail.detail_id = tblartist_x_detail.detail_id " +
               "inner join tbllyrics on tbllyrics.detail_id = tbldetail.detail_id " +
               "where tbldetail.detail_id = @detailid";
    }

    public static string GetExtraDataForTracks(IEnumerable<string> paramNames)
    {
        var namesStr = string.Join(",", paramNames);
        return $"select tbldetail.detail_id, tbldetail.quality, tblartists.biography, tbllyrics.lyrics " +
               $"from tblartists " +
               $"inner join tblartist_x_detail on tblartists.artist_id = tblartist_x_detail.artist_id " +
               $"inner join tbldetail on tbldetail.detail_id = tblartist_x_detail.detail_id " +
               $"inner join tbllyrics on tbllyrics.detail_id = tbldetail.detail_id " +
               $"where tbldetail.detail_id in ({namesStr})";
    }

    /// <summary>
    /// Rows are matched by path and filename rather than id, so every row with that file is
    /// updated.
    /// </summary>
    public static string UpdateLastModified()
    {
        return "UPDATE tblDetail SET lastmodified = @lastchanged , modifieddate = @modified WHERE path=@path AND filename=@filename";
    }

    public static string GetParentTrackForSubtrack()
    {
        return "SELECT detail_id, path, filename FROM tbldetail WHERE detail_id=@parentid";
    }
    public static string GetIdByIdAndRefId()
    {
        return "select id from tblid where idtype=@idtype and referenceid=@referenceid";
    }

    public static string UpdateDetailMetaData()
    {
        var sql = new StringBuilder();
        sql.Append("UPDATE tbldetail SET ");
        sql.Append("bitrate = @bitrate,");
        sql.Append("frequency = @frequency,");
        sql.Append("vbr_cbr = @vbrcbr, ");
        sql.Append("filesize = @filesize, ");
        sql.Append("songlength = @duration, ");
        sql.Append("bps = @bps ");
        sql.Append("WHERE tbldetail.detail_id=@detailid");

        return sql.ToString();
    }

    /// <summary>
    /// This query pairs with SetTotalTracksForAlbum: count the album's tracks here, then store the
    /// count in TotalItems.
    /// </summary>
    public static string GetTotalTracksForAlbum()
    {
        return "select count(*) from tblDetail where Album_ID = @albumid";
    }
    public static string SetTotalTracksForAlbum()
    {
        return "update tblAlbums set TotalItems=@total WHERE Album_ID=@albumid";
    }

    /// <summary>
    /// inString has the same form as the other IN lists, and each call deletes only the ids it
    /// lists.
    /// </summary>
    public static string GetDeleteDetailChunk(string inString)
    {
        return $"DELETE FROM tbldetail WHERE detail_id IN({inString})";
    }

    public static string DeleteAlbum()
    {
        return "DELETE FROM tblalbums WHERE album_id = @albumid";
    }

    public static string DeleteAlbumsByArg(string inStr)
    {
        return $"DELETE FROM tblalbums WHERE album_id IN({inStr})";
    }

    public static string DeleteLabelsByArg(string inStr)
    {
        return $"DELETE FROM tbllabels WHERE label_id IN({inStr})";
    }

    /// <summary>
    /// An album is removed only when TotalItems is 0 and no tblDetail row still points to it, so a
    /// stale counter alone cannot delete an album in use.
    /// </summary>
    public static string DeleteEmptyAlbums()
    {
        return "DELETE FROM tblalbums WHERE totalitems=0 AND NOT EXISTS (SELECT 1 FROM tblDetail WHERE tblDetail.Album_ID = tblalbums.Album_ID)";
    }

    public static string AlbumSummaryLightOld()
    {
        return "select count(tbldetail.detail_id), sum(tbldetail.filesize), sum(tbldetail.songlength), tblalbums.album_id " +
               "from tblalbums " +
               "inner join tbldetail on tblalbums.album_id = tbldetail.album_id " +
               "group by tblalbums.album_id ";
    }

    /// <summary>
    /// Differs from AlbumSummaryLightOld only by casting filesize to bigint before summing, so
    /// large totals do not overflow an int. The inner join leaves out albums with no tracks.
    /// </summary>
    public static string AlbumSummaryLight()
    {
        return "select count(tbldetail.detail_id), sum(cast(tbldetail.filesize as bigint)), sum(tbldetail.songlength), tblalbums.album_id " +
               "from tblalbums " +
               "inner join tbldetail on tblalbums.album_id = tbldetail.album_id " +
               "group by tblalbums.album_id ";
    }

    public static string UpdateAlbumTotalTracksAndLength()
    {
        return "UPDATE tblalbums SET totalitems=@totalitems,totalsize=@totalsize,totallength=@totallength WHERE album_id=@albumid";
    }

    /// <summary>
    /// The track-count mapper below returns nothing for artists without tracks, so their count has
    /// to be set to 0 separately, which this statement does for the listed ids.
    /// </summary>
    public static string UpdateZeroArtistItems(string inStr)
    {
        return $"UPDATE tblartists SET totalitems=0 WHERE artist_id IN({inStr})";
    }

    public static string UpdateArtistTrackCountMapper()
    {
        return "select count(tbldetail.detail_id), artist_id from tblArtist_x_Detail INNER JOIN tbldetail ON tbldetail.Detail_ID = tblArtist_x_Detail.Detail_ID " +
               "group by tblArtist_x_Detail.Artist_ID";
    }

    public static string UpdateArtistTrackCount()
    {
        return "UPDATE tblArtists SET totalitems=@total WHERE artist_id=@artistid";
    }

    public static string GetLabels()
    {
        return "SELECT distinct label_id FROM tbllabels";
    }

    /// <summary>
    /// GetLabels returns every label id; this query returns only ids that still have a track link.
    /// </summary>
    public static string GetCrossLabels()
    {
        return "select distinct label_id from tbllabels_x_detail ";
    }

    /// <summary>
    /// Only rows with idtype 9 or 10 are removed; rows of other id types with the same referenceid
    /// stay.
    /// </summary>
    public static string DeleteTblIds( string inStr)
    {
        return $"DELETE FROM tblid WHERE (idtype=9 OR idtype=10) AND referenceid IN({inStr})";
    }

    public static string GetLabelsByArg(string inStr)
    {
        return $"SELECT DISTINCT label_id FROM tblLabels_x_detail WHERE detail_id IN ({inStr})";
    }
    public static string HasLyrics()
    {
        return "SELECT lyrics FROM tblLyrics WHERE detail_id=@detailid";
    }

    private static string UpdateLyrics()
    {
        return "UPDATE tblLyrics SET lyrics=@lyrics WHERE detail_id=@detailid";
    }

    private static string InsertLyics()
    {
        // The EXISTS guard makes the insert add nothing when @detailid has no tblDetail row.
        return "INSERT INTO tblLyrics (detail_id, lyrics) SELECT @detailid, @lyrics WHERE EXISTS (SELECT 1 FROM tblDetail WHERE detail_id = @detailid)";
    }

    /// <summary>
    /// false yields the insert and true the update; an update against a track that has no lyrics
    /// row changes nothing.
    /// </summary>
    public static string UpsertLyrics(bool hasLyrics)
    {
        return !hasLyrics ? InsertLyics() : UpdateLyrics();
    }

    /// <summary>
    /// The text contains CR LF line breaks, which SQL treats as plain whitespace.
    /// </summary>
    public static string GetArtistsForGroupMember()
    {
        return "select artist_id  \r\n" +
               "        from tblartistrelations\r\n" +
               "        where \r\n" +
               "        relationtype=6\r\n" +
               "        and relatedartist_id=@artid";
    }

    /// <summary>
    /// Batch form of GetArtistsForGroupMember; it also returns relatedartist_id so each result can
    /// be paired with its member.
    /// </summary>
    public static string GetGroupArtistIdsForMembers(string inList)
    {
        return $"SELECT artist_id, relatedartist_id FROM tblartistrelations WHERE relationtype=6 AND relatedartist_id IN ({inList})";
    }
}
