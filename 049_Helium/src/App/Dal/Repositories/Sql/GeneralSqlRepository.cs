/*
 * Holds the SQL command text for general data work: ratings housekeeping, play history, users,
 * templates, path remapping, avatars, volumes, pictures, genres, web radio, settings, artists,
 * external IDs and countries. Most methods return fixed text with named @parameters that the
 * caller must bind before running it. The methods that take DatabaseTypes return text in that
 * engine's dialect, and an empty string for any type not listed. A few methods splice
 * caller-supplied fragments into the text, such as a comparison operator, an IN list, or field and
 * table names. Several statements share a key such as @userid or @countryid and work as steps of
 * one larger change.
 */
using Helium.Abstractions.Types;

namespace Helium.App.Dal.Repositories.Sql;

public static class GeneralSqlRepository
{
	/// <summary>
	/// SQL DISTINCT groups all NULLs together, so a NULL rating shows up as a single row here.
	/// </summary>
	public static string HousekeepRatings()
	{
		return "SELECT DISTINCT rating FROM tblRating";
	}

	public static string UpdateRatingValue()
	{
		// Every row holding @oldrating is rewritten at once; for example, old 80 and new 4 turns
		// every 80 into 4. The comparison rating=@oldrating can never match NULL, so unrated rows
		// cannot be remapped this way.
		return "UPDATE tblRating SET rating=@rating WHERE rating=@oldrating";
	}

	public static string HousekeepDetailReleaseType()
	{
		// Rewrites the stored value 255 as 0; the album statement below does the same for
		// tblAlbums.
		return "UPDATE tblDetail SET releasetype=0 WHERE releasetype=255";
	}

	public static string HousekeepAlbumReleaseType()
	{
		return "UPDATE tblAlbums SET Releasetype=0 WHERE Releasetype=255";
	}

	public static string CheckIfTrackExists()
	{
		return "SELECT Detail_id FROM tblDetail WHERE detail_id=@detailid";
	}

	public static string InsertToHistory()
	{
		return "INSERT INTO tblHistory (Detail_ID, PlayedDate, User_ID) VALUES (@detailid, @playeddate, @userid)";
	}

	public static string GetPlaycounter()
	{
		return "SELECT playcounter FROM tblDetail WHERE detail_Id=@detailid";
	}

	public static string UpdateLastPlayed()
	{
		// Sets the counter to whatever @playcounter holds; the SQL does not increment it. A caller
		// that wants to add one play must first read the current value, for example with
		// GetPlaycounter, and pass that value plus one.
		return "UPDATE tblDetail SET LastPlayed=@playeddate, PlayCounter=@playcounter WHERE Detail_ID=@detailid";
	}

	public static string GetLyricsForTrack()
	{
		return "SELECT lyrics FROM tblLyrics WHERE detail_id=@detailid";
	}

	public static string GetGainForTrack()
	{
		return "SELECT track_gain, album_gain FROM tblDetail WHERE detail_id=@detailid";
	}

	public static string LastPlayed()
	{
		// Gives the last play date for one user from tblHistory. MAX returns NULL when the user
		// has no history rows for that track, whereas the COUNT in GetPlayCounter returns 0.
		return "select max(PlayedDate) from tblHistory where detail_id=@detailid and user_id=@userid";
	}

	public static string GetPlayCounter()
	{
		return "select count(PlayedDate) from tblHistory where detail_id=@detailid and user_id=@userid";
	}

	/// <summary>
	/// Joins Path and Filename with a single backslash, so C:\Music and a.mp3 give C:\Music\a.mp3.
	/// The MySQL literal doubles the backslash because MySQL treats a backslash inside a string
	/// literal as an escape by default. SQLite uses the || operator, which yields NULL if either
	/// part is NULL; SQL Server's CONCAT treats NULL as empty instead.
	/// </summary>
	public static string GetAllFiles(DatabaseTypes database)
	{
		return database switch
		{
			DatabaseTypes.SQLServer => "select CONCAT(tblDetail.Path, '\\', tblDetail.Filename) FROM tblDetail", 
			DatabaseTypes.MySQL => "select CONCAT(tblDetail.Path, '\\\\', tblDetail.Filename) FROM tblDetail", 
			DatabaseTypes.SQLite => "select tblDetail.Path || '\\' || tblDetail.Filename FROM tblDetail", 
			_ => string.Empty, 
		};
	}

	public static string GetUsers()
	{
		return "SELECT User_ID, VisualName, UserName, UserPassword, DefaultUser FROM tblUser";
	}

	public static string GetTrackCount()
	{
		return "SELECT Count(Detail_id) FROM tblDetail";
	}

	public static string GetTrackCountMySql()
	{
		// SQL_CALC_FOUND_ROWS only has meaning when the next statement on the same connection is
		// SELECT FOUND_ROWS(), as in ProjectMySqlTrackCount.
		return "SELECT SQL_CALC_FOUND_ROWS 1 FROM `tblDetail`";
	}

	public static string ProjectMySqlTrackCount()
	{
		// FOUND_ROWS() reports the count from whichever SQL_CALC_FOUND_ROWS query ran last on the
		// connection, so it also serves the artist count.
		return "SELECT FOUND_ROWS();";
	}

	public static string GetAlbumCount()
	{
		// Albums whose name is NULL are excluded as well, because NULL <> '' is not true.
		return "SELECT Count(Album_ID) FROM tblAlbums WHERE AlbumName <> ''";
	}

	public static string GetArtistCount()
	{
		return "SELECT Count(Artist_id) FROM tblArtists";
	}

	public static string GetArtistCountMySql()
	{
		return "SELECT SQL_CALC_FOUND_ROWS 1 FROM `tblArtists`";
	}

	public static string GetTemplates()
	{
		return "SELECT Template_Id, TemplateType, Description, TemplateData FROM tblTemplates WHERE user_id=@userid AND TemplateType=@type ORDER BY Description";
	}

	public static string GetSmpsAsTemplates()
	{
		// Returns smart playlists in the same four-column shape as GetTemplates, with a fixed
		// 'SmartPlaylists' value in the type column, so both result sets can be read the same way.
		return "SELECT Smp_Id, 'SmartPlaylists', Name, Definition FROM tblSmps WHERE user_id=@userid ORDER BY Name";
	}

	public static string GetTemplateById()
	{
		return "SELECT Template_Id, TemplateType, Description, TemplateData FROM tblTemplates WHERE Template_id = @id ORDER BY Description";
	}

	public static string SaveTemplate()
	{
		return "INSERT INTO tblTemplates (TemplateType, Description, TemplateData, User_id) VALUES (@type, @description, @data, @userid)";
	}

	public static string UpdateTemplate()
	{
		return "UPDATE tblTemplates SET TemplateData=@data WHERE Template_id=@id";
	}

	public static string DeleteTemplate()
	{
		return "DELETE FROM tblTemplates WHERE Template_id=@id";
	}

	public static string CreateNewUser()
	{
		return "INSERT INTO tblUser (VisualName, UserName, UserPassword, DefaultUser) VALUES (@visualname, @username, @password, @isdefault)";
	}

	public static string GetUserId()
	{
		// Finds a user by the pair of visual name and user name. The id it returns is the @userid
		// that the rating and play-queue statements below need.
		return "SELECT User_ID FROM tblUser WHERE VisualName = @visualname AND UserName = @username";
	}

	public static string CreateRatingsForUser()
	{
		// Adds one NULL rating per existing track for the user, so 1,000 tracks give 1,000 rows.
		// The album and artist statements below do the same for their own tables.
		return "INSERT INTO tblRating (User_ID, Detail_ID, Rating) SELECT @userid, tblDetail.Detail_ID, NULL FROM tblDetail";
	}

	public static string CreateAlbumRatingsForUser()
	{
		return "INSERT INTO tblAlbumRating (User_ID, Album_ID, Rating) SELECT @userid, tblAlbums.Album_ID, NULL FROM tblAlbums";
	}

	public static string CreateArtistRatingsForUser()
	{
		return "INSERT INTO tblArtistRating (User_ID, Artist_ID, Rating) SELECT @userid, tblArtists.Artist_ID, NULL FROM tblArtists ";
	}

	public static string CreatePlayQueue(DatabaseTypes database)
	{
		// The MySQL text quotes the System column in backticks, MySQL's identifier quoting, so the
		// name is read as a column.
		if (database == DatabaseTypes.MySQL)
		{
			return "INSERT INTO tblPlaylists (Name, `System`, User_Id) VALUES ('Now Playing', 1, @userid)";
		}
		return "INSERT INTO tblPlaylists (Name, System, User_Id) VALUES ('Now Playing', 1, @userid)";
	}

	public static string UpdateUser()
	{
		return "UPDATE tblUser SET VisualName=@visualname, UserName=@username, UserPassword=@password WHERE User_ID=@userid";
	}

	public static string UpdateUserWithoutPassword()
	{
		// Leaves the stored password as it is.
		return "UPDATE tblUser SET VisualName=@visualname, UserName=@username WHERE User_ID=@userid";
	}

	public static string DeleteSyncPath()
	{
		return "DELETE FROM tblAddPaths WHERE AddPath_ID=@id";
	}

	public static string DeleteArtistRatingForUser()
	{
		return "DELETE FROM tblArtistRating WHERE User_id=@userid";
	}

	public static string DeleteAlbumRatingForUser()
	{
		return "DELETE FROM tblAlbumRating WHERE User_id=@userid";
	}

	public static string DeleteRatingForUser()
	{
		return "DELETE FROM tblRating WHERE User_id=@userid";
	}

	public static string DeletePlaylistForUser()
	{
		return "DELETE FROM tblPlaylists WHERE User_id=@userid";
	}

	public static string DeleteUser()
	{
		return "DELETE FROM tblUser WHERE user_id=@userid";
	}

	public static string UpdatePathRemap()
	{
		return "UPDATE tblDetail SET path=@path WHERE detail_id=@detailid";
	}

	public static string GetItemsRemap(string likeCommand)
	{
		return "SELECT path, detail_id FROM tblDetail WHERE path " + likeCommand + " @arg";
	}

	public static string GetAlbumsRemap(string likeCommand)
	{
		return "SELECT Album_ID, AlbumPath FROM tblAlbums WHERE AlbumPath " + likeCommand + " @arg";
	}

	public static string UpdateAlbumRemap()
	{
		return "UPDATE tblAlbums SET AlbumPath=@path WHERE Album_ID=@albumid";
	}

	public static string GetAlbumPictureRemap(string likeCommand)
	{
		return "SELECT Album_ID, AlbumPicturePath FROM tblAlbums WHERE AlbumPicturePath " + likeCommand + " @arg";
	}

	public static string UpdateAlbumPicturePathRemap()
	{
		return "UPDATE tblAlbums SET AlbumPicturePath=@path WHERE Album_ID=@albumid";
	}

	public static string GetText()
	{
		return "SELECT Value FROM tblTexts WHERE TextKey=@key";
	}

	public static string UpdateText()
	{
		return "UPDATE tblTexts SET value=@value WHERE TextKey=@key";
	}

	public static string DeleteAlbumCollectionOrder()
	{
		// Has no user filter, so the album collection order is removed for every user.
		return "DELETE FROM tblTemplates WHERE TemplateType = 'albumcollectionorder'";
	}

	public static string GetHistoryForSubtracks(string inStatement)
	{
		// inStatement is pasted inside the brackets, so "3,7,9" gives IN (3,7,9). It must hold at
		// least one value, because SQL Server and MySQL reject IN ().
		return "SELECT detail_id, playeddate, user_id FROM tblhistory WHERE detail_id IN (" + inStatement + ")";
	}

	public static string InsertAddPath()
	{
		return "INSERT INTO tbladdpaths (path) VALUES (@path)";
	}

	public static string GetAllFilesInPath(string likeCommand)
	{
		return "SELECT detail_id FROM tblDetail WHERE path " + likeCommand + " @arg";
	}

	public static string DeleteSyncPathByPath()
	{
		return "DELETE FROM tblAddPaths WHERE Path=@path";
	}

	public static string GetPermissions()
	{
		// Permissions are stored as a per-user template row of type 'permissions'.
		// UpdatePermissions changes no rows when that row is missing, so InsertPermissions has to
		// create it first.
		return "SELECT TemplateData FROM tblTemplates WHERE user_id=@userid AND templatetype='permissions'";
	}

	public static string DeleteAvatarSql()
	{
		return "UPDATE tblUser SET Avatar = NULL WHERE User_ID = @userid";
	}

	public static string InsertAvatarSql(DatabaseTypes database)
	{
		return database switch
		{
			DatabaseTypes.SQLServer => "UPDATE tbluser SET avatar = @Img WHERE user_id = @userid", 
			DatabaseTypes.MySQL => "UPDATE tbluser SET avatar = @Img WHERE user_id = @userid", 
			DatabaseTypes.SQLite => "UPDATE tbluser SET avatar = @Img WHERE user_id = @userid", 
			_ => string.Empty, 
		};
	}

	public static string UserHasAvatarSql(DatabaseTypes database)
	{
		// SQL Server measures the stored bytes with DATALENGTH, and the other engines with LENGTH.
		// The count is 0 for an unknown user, a NULL avatar or an empty avatar.
		return database switch
		{
			DatabaseTypes.SQLServer => "SELECT COUNT(1) FROM tblUser WHERE User_ID = @userid AND Avatar IS NOT NULL AND DATALENGTH(Avatar) > 0", 
			DatabaseTypes.MySQL or DatabaseTypes.MySQL or DatabaseTypes.SQLite => "SELECT COUNT(1) FROM tblUser WHERE User_ID = @userid AND Avatar IS NOT NULL AND LENGTH(Avatar) > 0", 
			_ => string.Empty, 
		};
	}

	public static string GetAvatarSql(DatabaseTypes database)
	{
		return database switch
		{
			DatabaseTypes.SQLServer => "SELECT avatar FROM tbluser WHERE user_id = @userid", 
			DatabaseTypes.MySQL => "SELECT avatar FROM tbluser WHERE user_id = @userid", 
			DatabaseTypes.SQLite => "SELECT avatar FROM tbluser WHERE user_id = @userid", 
			_ => string.Empty, 
		};
	}

	public static string InsertPermissions()
	{
		return "INSERT INTO tblTemplates (User_ID, templatetype, templatedata) VALUES (@userid, 'permissions', @data)";
	}

	public static string UpdatePermissions()
	{
		return "UPDATE tblTemplates SET TemplateData=@data WHERE User_ID=@userid AND templatetype='permissions'";
	}

	public static string DetailIdsFromArtistFavourites()
	{
		// Has no DISTINCT, so a track appears once for each matching favourite rating row. For
		// example, a track by two favourite artists comes back twice. isfavourite is tested on
		// every user's rating rows.
		return "select tbldetail.detail_id from tbldetail inner join tblartist_x_detail on tblartist_x_detail.detail_id = tbldetail.detail_id inner join tblartistrating on tblartistrating.artist_id = tblartist_x_detail.artist_id where tblartistrating.isfavourite is not null";
	}

	public static string CreateCollection()
	{
		// A collection row has no parent_id, and a volume points to its collection through
		// @parentid. The rename, delete and path statements key both kinds of row on
		// collection_id.
		return "INSERT INTO tblVolumes (name) VALUES (@name)";
	}

	public static string CreateVolume()
	{
		return "INSERT INTO tblVolumes (name, parent_id) VALUES (@name, @parentid)";
	}

	public static string RenameCollectionVolume()
	{
		return "UPDATE tblVolumes SET name=@name WHERE collection_id=@id";
	}

	public static string DeleteCollectionVolume()
	{
		return "DELETE FROM tblVolumes WHERE collection_id=@id";
	}

	public static string UpdatePathForVolume()
	{
		return "UPDATE tblVolumes SET path=@path WHERE collection_id=@id";
	}

	public static string GetUniqueTable(string fieldName, string tableName)
	{
		// Both names are pasted in as they are, so ("genre", "tblDetail") gives "SELECT DISTINCT
		// genre FROM tblDetail".
		return "SELECT DISTINCT " + fieldName + " FROM " + tableName;
	}

	public static string UpdateAlbumPicture()
	{
		return "UPDATE tblalbums SET albumpicturepath = @picturepath WHERE Album_ID=@id";
	}

	public static string GetAlbumPicturesForRemap()
	{
		return "SELECT Album_ID, albumpicturepath FROM tblalbums";
	}

	public static string UpdateArtistPicture()
	{
		return "UPDATE tblartists SET ArtistPicturePath = @picturepath WHERE artist_id=@id";
	}

	public static string GetArtistPicturesForRemap()
	{
		return "SELECT artist_id, ArtistPicturePath FROM tblartists";
	}

	public static string UpdateLabelPicture()
	{
		return "UPDATE tbllabels SET LabelPicturePath = @picturepath WHERE label_id=@id";
	}

	public static string GetLabelPicturesForRemap()
	{
		return "SELECT label_id, LabelPicturePath FROM tbllabels";
	}

	public static string GetGenres()
	{
		return "SELECT Genre_ID, GenreName, genre_style_id FROM tblGenres";
	}

	public static string GetStyles()
	{
		return "SELECT genre_style_id, genre_style_name FROM tblGenreStyles";
	}

	public static string CalculateGenreLookup()
	{
		// The inner join leaves out genres that have no linked tracks. Grouping by name adds up
		// the counts of genres that share a name.
		return "SELECT tblgenres.genrename, count(tblgenre_x_detail.Detail_ID) from tblgenres inner join tblgenre_x_detail on tblgenre_x_detail.Genre_ID = tblgenres.Genre_ID group by tblgenres.genrename";
	}

	public static string GetWebRadioChannels()
	{
		return "select address, title, webradio_id from tblwebradio";
	}

	public static string AddWebRadioChannel()
	{
		return "insert into tblwebradio (address, title, user_id) VALUES (@address, @title, @userid)";
	}

	public static string UpdateWebRadioChannel()
	{
		return "update tblwebradio set address=@address, title = @title where webradio_id=@id";
	}

	public static string DeleteWebRadioChannel()
	{
		return "delete from tblwebradio where webradio_id=@id";
	}

	public static string UserPassword()
	{
		return "select userpassword from tbluser where user_id=@userid";
	}

	public static string GetSettingByKey()
	{
		return "select value from tblsettings where setting_key=@skey";
	}

	public static string DeleteSettingKeysThatAreNull()
	{
		// Clears rows whose key is NULL, which DeleteSettingsByKey cannot reach because
		// setting_key=@skey never matches NULL.
		return "DELETE FROM tblsettings WHERE setting_key IS NULL";
	}

	public static string DeleteSettingsByKey()
	{
		return "DELETE FROM tblsettings WHERE setting_key=@skey";
	}

	public static string InsertSettingsByKey()
	{
		return "INSERT INTO tblsettings (setting_key, value) VALUES (@skey, @value)";
	}

	public static string InsertNewArtist()
	{
		// A new artist is always inserted with IsNew set to 1.
		return "INSERT INTO tblArtists (ArtistName, ArtistSortorder, IsNew) VALUES (@name,@sort,1)";
	}

	public static string GetAllArtists()
	{
		return "select artist_id, artistname from tblartists";
	}

	public static string GetAlbumsForRepairArtist()
	{
		return "select Album_ID, albumartist from tblalbums";
	}

	public static string GetAlbumXArtistForRepairArtist()
	{
		// Returns one Album_ID for each link row, so an album with several linked artists repeats.
		return "select Album_ID from tblartists_x_album";
	}

	public static string CreateArtistsForRepairArtists()
	{
		return "INSERT INTO tblArtists_x_album (artist_id, Album_ID, ordernumber, command) VALUES (@artistid,@albumid,@order,@command)";
	}

	public static string RemoveOrphanedArtists()
	{
		// Deletes an artist only when TotalItems is 0 and it has no album link, no track link, and
		// no relation on either side. An artist whose TotalItems is NULL is kept, because NULL = 0
		// is not true. The \r\n breaks are plain whitespace to SQL.
		return "DELETE FROM tblartists\r\n          WHERE (TotalItems = 0)\r\n          AND NOT EXISTS (SELECT 1 FROM tblartists_x_album  WHERE tblartists_x_album.Artist_ID       = tblartists.Artist_ID)\r\n          AND NOT EXISTS (SELECT 1 FROM tblartist_x_detail  WHERE tblartist_x_detail.Artist_ID        = tblartists.Artist_ID)\r\n          AND NOT EXISTS (SELECT 1 FROM tblartistrelations   WHERE tblartistrelations.Artist_ID        = tblartists.Artist_ID)\r\n          AND NOT EXISTS (SELECT 1 FROM tblArtistRelations   WHERE tblArtistRelations.RelatedArtist_ID = tblartists.Artist_ID)";
	}

	public static string GetDetailConstraints()
	{
		return "SELECT * FROM tblDetail";
	}

	public static string GetAlbumConstraints()
	{
		return "SELECT * FROM tblAlbums";
	}

	public static string DropId()
	{
		// External IDs are keyed by IDType and ReferenceID. Running DropId and then CreateId
		// replaces one.
		return "DELETE FROM tblID WHERE IDType=@idtype AND ReferenceID=@refid";
	}

	public static string CreateId()
	{
		return "INSERT INTO tblID (IDType, ID, ReferenceID) VALUES (@idtype, @id, @refid)";
	}

	public static string GetIdByType()
	{
		return "SELECT id FROM tblid WHERE idtype=@idtype AND referenceid=@refid";
	}

	public static string GetIdItemsForType()
	{
		return "SELECT id, referenceid FROM tblid WHERE idtype=@idtype";
	}

	public static string GetHistoryItems()
	{
		return "select history_id, detail_id, playeddate from tblhistory where user_id=@userid";
	}

	public static string GetCountries()
	{
		return "SELECT country_id, countryname FROM tblcountries ORDER BY countryname";
	}

	public static string AddCountry()
	{
		return "INSERT INTO tblcountries (countryname) VALUES (@country)";
	}

	public static string GetCountryId()
	{
		return "SELECT country_id FROM tblcountries WHERE countryname=@country";
	}

	public static string UpdateCountry()
	{
		return "UPDATE tblcountries SET countryname=@country WHERE country_id=@countryid";
	}

	public static string GetAffectedArtists()
	{
		// Must run before RemoveCountryFromArtists, because once country_id is cleared nothing
		// matches @countryid. The same holds for GetAffectedLabels and RemoveCountryFromLabels.
		return "SELECT artist_id FROM tblartists WHERE country_id=@countryid";
	}

	public static string RemoveCountryFromArtists()
	{
		return "UPDATE tblartists SET country_id = NULL WHERE country_id=@countryid";
	}

	public static string GetAffectedLabels()
	{
		return "SELECT label_id FROM tbllabels WHERE country_id=@countryid";
	}

	public static string RemoveCountryFromLabels()
	{
		return "UPDATE tbllabels SET country_id = NULL WHERE country_id=@countryid";
	}

	public static string DeleteCountry()
	{
		// Running it after both clearing statements means no artist or label row still holds the
		// deleted country_id.
		return "DELETE FROM tblcountries WHERE country_id=@countryid";
	}
}
