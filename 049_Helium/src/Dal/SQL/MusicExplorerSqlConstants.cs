/*
 * Holds SQL text fragments for queries that list the distinct values of one field. Each SELECT_
 * string is a column list that already begins with distinct but has no SELECT keyword. Each WHERE_
 * string is a condition with no WHERE keyword, so both must be placed into a statement whose FROM
 * clause and joins are built elsewhere. Most fragments come in SELECT/WHERE pairs for the same
 * column. Where a _MYSQL twin exists, the unsuffixed string uses SQL Server functions (DATEPART,
 * CONVERT, CHARINDEX, NVARCHAR) and the twin uses MySQL ones. Strings containing {0} or {1} are
 * composite-format templates and are not valid SQL until those markers are replaced.
 */
namespace Helium.Dal.SQL
{
    /// <summary>
    /// Members declared const are compiled into each caller as literals, so editing one means
    /// rebuilding the callers. Members declared static are ordinary fields read at run time, and
    /// any code can reassign them, which changes every query built from them afterwards.
    /// </summary>
    public static class MusicExplorerSqlConstants
    {
        //========== Combobox filters ==========
        public const string SELECT_MOOD = "distinct tblDetail.Mood";
        /// <summary>
        /// Conditions on text columns drop both NULL and the empty string, so rows with a blank
        /// value add nothing to the distinct list. Numeric columns further down use a range test
        /// instead.
        /// </summary>
        public const string WHERE_MOOD = "tblDetail.Mood IS NOT NULL AND tblDetail.Mood <> ''";

        public const string SELECT_SITUATION = "distinct tblDetail.Situation";
        public const string WHERE_SITUATION = "tblDetail.Situation IS NOT NULL AND tblDetail.Situation <> ''";

        public const string SELECT_GROUPING = "distinct tblDetail.Grouping";
        public const string WHERE_GROUPING = "tblDetail.Grouping IS NOT NULL AND tblDetail.Grouping <> ''";

        public const string SELECT_PREFERENCE = "distinct tblDetail.Prefrence";
        public const string WHERE_PREFERENCE = "tblDetail.Prefrence IS NOT NULL AND tblDetail.Prefrence <> ''";

        public const string SELECT_SERIES = "distinct tblDetail.PartOfSeries";
        public const string WHERE_SERIES = "tblDetail.PartOfSeries IS NOT NULL AND tblDetail.PartOfSeries <> ''";

        /// <summary>
        /// The first output column is the literal text held in EMPTY_STRING, identical on every
        /// row, and the release type comes second. The result therefore has two columns, as
        /// SELECT_GENRE does, with the constant in the place of the name.
        /// </summary>
        public const string SELECT_RELEASETYPE = "distinct '@@##@@', tblAlbums.ReleaseType";
        /// <summary>
        /// The &gt; 0 test alone would already drop NULL, because a comparison with NULL is never
        /// true. Zero and negative types are excluded as well.
        /// </summary>
        public const string WHERE_RELEASETYPE = "tblAlbums.ReleaseType IS NOT NULL AND tblAlbums.ReleaseType > 0";

        /// <summary>
        /// The same text is written literally into the first column of the release-type, rating,
        /// album-rating and quality selects. If either spelling is edited, the other must change
        /// too, or comparisons between a result cell and this field stop matching.
        /// </summary>
        public const string EMPTY_STRING = "@@##@@";

        public const string SELECT_GENRE = "distinct tblGenres.GenreName, tblGenres.Genre_ID";
        /// <summary>
        /// Only NULL names are excluded here. Unlike the tblDetail text fields, an empty genre name
        /// still passes.
        /// </summary>
        public const string WHERE_GENRE = "tblGenres.GenreName IS NOT NULL";  

        public const string SELECT_RATING = "distinct '@@##@@', tblRating.Rating";
        public const string WHERE_RATING = "tblRating.Rating IS NOT NULL AND tblRating.Rating > 0";

        /// <summary>
        /// With DISTINCT applied to both columns, a title stored with two different sort orders
        /// comes back as two rows.
        /// </summary>
        public const string SELECT_TITLE = "distinct tblDetail.Title, tblDetail.TitleSortOrder";
        /// <summary>
        /// SubString(x,1,1) takes the first character, and the alias reuses the field's own name.
        /// Under a case-insensitive collation, titles Abba, apple and Blue give two rows, one for A
        /// or a and one for B.
        /// </summary>
        public const string SELECT_TITLE_FIRSTLETTER = "distinct SubString(tblDetail.Title,1,1) Title";
        public const string SELECT_TITLE_FIRSTLETTER_SORTORDER = "distinct SubString(tblDetail.TitleSortOrder,1,1) TitleSortOrder";
        public const string WHERE_TITLE_SORTORDER = "TitleSortOrder IS NOT NULL";
        public const string WHERE_TITLE = "tblDetail.Title IS NOT NULL";

        public const string SELECT_ALBUMARTIST = "distinct tblAlbums.AlbumArtist, tblALbums.ArtistSortOrder";
        /// <summary>
        /// ArtistSortOrder is listed twice so the result still has two columns, matching
        /// SELECT_ALBUMARTIST, whose second column is also ArtistSortOrder.
        /// </summary>
        public const string SELECT_ALBUMARTIST_SORTORDER = "distinct tblAlbums.ArtistSortOrder, tblALbums.ArtistSortOrder";
        /// <summary>
        /// Both album-artist first-letter selects alias their one column AlbumArtistSortOrder.
        /// WHERE_ALBUMARTIST_SORTORDER below tests that same name.
        /// </summary>
        public const string SELECT_ALBUMARTIST_FIRSTLETTER = "distinct SubString(tblAlbums.AlbumArtist,1,1) AlbumArtistSortOrder";
        public const string SELECT_ALBUMARTIST_FIRSTLETTER_SORTORDER = "distinct SubString(tblAlbums.ArtistSortOrder,1,1) AlbumArtistSortOrder";
        public const string WHERE_ALBUMARTIST_SORTORDER = "AlbumArtistSortOrder IS NOT NULL";
        public static string WHERE_ALBUMARTIST;
        
        public const string SELECT_ALBUM_FIRSTLETTER = "distinct SubString(tblAlbums.AlbumName,1,1) AlbumName";
        /// <summary>
        /// The sort-order variant keeps the alias AlbumName, so both first-letter album selects
        /// yield a column with the same name.
        /// </summary>
        public const string SELECT_ALBUM_FIRSTLETTER_SORTORDER = "distinct SubString(tblAlbums.AlbumSortOrder,1,1) AlbumName";        
        public const string WHERE_ALBUM_SORTORDER = "tblAlbums.AlbumSortOrder IS NOT NULL";
        public const string WHERE_ALBUM = "tblAlbums.AlbumName IS NOT NULL";
        /// <summary>
        /// Album_ID is inside the DISTINCT, so two albums with the same name but different IDs give
        /// separate rows. The third column repeats the name as albName2. In SELECT_ALBUM_SORTORDER
        /// the first column becomes the sort order, while albName2 still carries the plain album
        /// name.
        /// </summary>
        public const string SELECT_ALBUM = "DISTINCT tblAlbums.AlbumName, tblDetail.Album_ID, tblAlbums.AlbumName as albName2";
        public const string SELECT_ALBUM_SORTORDER = "DISTINCT tblAlbums.AlbumSortOrder, tblDetail.Album_ID, tblAlbums.AlbumName as albName2";

        public const string SELECT_ARTIST_FIRSTLETTER = "distinct SubString(tblArtists.ArtistName,1,1) ArtistName";
        /// <summary>
        /// As with albums, the sort-order initial keeps the alias ArtistName.
        /// </summary>
        public const string SELECT_ARTIST_FIRSTLETTER_SORTORDER = "distinct SubString(tblArtists.ArtistSortOrder,1,1) ArtistName";
        /// <summary>
        /// Here the repeated ArtistName is aliased a2. SELECT_ARTIST_SORTORDER repeats it without
        /// an alias, so the third column's name differs between the two selects.
        /// </summary>
        public const string SELECT_ARTIST = "DISTINCT tblArtists.ArtistName, tblArtists.artist_id, tblArtists.ArtistName as a2 ";
        public const string WHERE_ARTIST = "tblArtists.ArtistName IS NOT NULL";
        public const string SELECT_ARTIST_SORTORDER = "DISTINCT tblArtists.ArtistSortOrder, tblArtists.artist_id, tblArtists.ArtistName ";
        public const string WHERE_ARTIST_SORTORDER = "tblArtists.ArtistSortOrder IS NOT NULL";

        /// <summary>
        /// The year comes back twice, as text and as the raw value. A CAST to NVARCHAR with no
        /// length gives SQL Server's default of 30 characters. The _MYSQL twin casts to CHAR, a
        /// target MySQL's CAST accepts.
        /// </summary>
        public const string SELECT_RELEASEYEAR_DECADE = "distinct CAST(tblAlbums.ReleaseYear AS NVARCHAR), tblAlbums.ReleaseYear";
        public const string SELECT_RELEASEYEAR_DECADE_MYSQL = "distinct CAST(tblAlbums.ReleaseYear AS CHAR), tblAlbums.ReleaseYear";
        /// <summary>
        /// Only NULL is filtered out, so a stored year of zero still appears.
        /// </summary>
        public const string WHERE_RELEASEYEAR = "tblAlbums.ReleaseYear IS NOT NULL";

        public const string SELECT_RECORDINGYEAR_DECADE = "distinct CAST(tblAlbums.RecYear AS NVARCHAR), tblAlbums.RecYear";
        public const string SELECT_RECORDINGYEAR_DECADE_MYSQL = "distinct CAST(tblAlbums.RecYear AS CHAR), tblAlbums.RecYear";
        public const string WHERE_RECORDINGYEAR = "tblAlbums.RecYear IS NOT NULL";       


        /// <summary>
        /// MySQL's default string escaping reads backslash as an escape, so the C# text '\\\\'
        /// reaches the server as '\\' and means one backslash; the same rule applies to whatever
        /// text fills {0}. Every {0} gets the same root. Trace: path D:\Music\Rock\song.mp3 with a
        /// root evaluating to D:\Music. The remainder is \rock\song.mp3, and Position finds 1, so
        /// the ELSE branch runs. LOCATE searching from 3 finds 6, substr(rest,1,5) is \rock, and
        /// substr(path,9,5) returns \Rock with the original case. With no backslash in the
        /// remainder, the WHEN branch returns the lowercased remainder itself.
        /// </summary>
        public const string SELECT_LIBRARY_MYSQL =   "distinct CASE \r\n" +
"      WHEN Position('\\\\' IN replace(lower(tblDetail.path), lower('{0}'),''))  <= 0 THEN  \r\n" +
"      \treplace(lower(tblDetail.path), lower('{0}'),'')\r\n" +
"      ELSE substr(tblDetail.path, length('{0}')+1, length(substr(replace(lower(tblDetail.path), lower('{0}'),''), 1, LOCATE('\\\\' , replace(lower(tblDetail.path), lower('{0}'),''), 3)-1)))       \r\n" +
"   END AS foldername";

        /// <summary>
        /// Returns the whole stored path as foldername, with no trimming and no {0} to fill.
        /// </summary>
        public const string SELECT_LIBRARY_MYSQL_EX = 
           "distinct tbldetail.path as foldername ";

        /// <summary>
        /// This Query gets list of trackids from a selected detail.
        /// </summary>
        public const string SQL_GET_TRACK_IDS = 
           " DISTINCT tblDetail.Detail_ID ";
        //========== 
        //Filter - Tab Favourite Tracks
        public const string WHERE_FAV_TRACK_FIRSTLETTER  = "TitleSortOrder IS NOT NULL AND tblRating.isfavourite Is not null AND tblRating.isfavourite = 1 AND tblRating.User_Id = {0}";
        /// <summary>
        /// The {0} in the paired condition limits rows to one user's album ratings. Zero and NULL
        /// ratings are excluded.
        /// </summary>
        public const string SELECT_ALBUM_RATING = "distinct '@@##@@', tblAlbumRating.Rating";
        public const string WHERE_ALBUM_RATING = "tblAlbumRating.Rating IS NOT NULL AND tblAlbumRating.Rating > 0 AND tblAlbumRating.User_Id = {0}";
        /// <summary>
        /// These static fields produce the same columns as the matching _DECADE constants above;
        /// only the keyword capitalisation differs. Being fields rather than constants, they can be
        /// reassigned at run time.
        /// </summary>
        public static string SELECT_RELEASEYEAR = "distinct Cast(tblAlbums.ReleaseYear As NVARCHAR), tblAlbums.ReleaseYear";
        public static string SELECT_RECORDINGYEAR = "distinct Cast(tblAlbums.RecYear As NVARCHAR), tblAlbums.RecYear";
        public static string SELECT_RELEASEYEAR_MYSQL = "distinct Cast(tblAlbums.ReleaseYear AS CHAR), tblAlbums.ReleaseYear";
        public static string SELECT_RECORDINGYEAR_MYSQL = "distinct Cast(tblAlbums.RecYear AS CHAR), tblAlbums.RecYear";
        /// <summary>
        /// Scopes rows to one user's rating rows and applies no other test.
        /// </summary>
        public static string WHERE_USERRATING = "tblRating.User_Id = {0}";
        public static string SELECT_QUALITY = "distinct '@@##@@', tblDetail.Quality";
        /// <summary>
        /// Accepts quality values 0 through 5 inclusive. NULL and anything above 5 are dropped.
        /// </summary>
        public static string WHERE_QUALITY = "tblDetail.Quality IS NOT NULL AND tblDetail.Quality >= 0 AND tblDetail.Quality <= 5";
        public static string SELECT_LABEL = "distinct tblLabels.LabelName, tblLabels.Label_ID";
        public static string WHERE_LABEL = "tblLabels.LabelName Is Not null AND tblLabels.LabelName <> ''";
        public static string SELECT_SUBTITLE = "distinct tblDetail.Subtitle";
        public static string WHERE_SUBTITLE = "tblDetail.Subtitle IS NOT NULL AND tblDetail.Subtitle <> ''";
        public static string SELECT_PATH = "distinct tblDetail.Path";
        public static string WHERE_PATH = "tblDetail.Path IS NOT NULL";
        public static string SELECT_FILENAME = "distinct tblDetail.Filename";
        public static string WHERE_FILENAME = "tblDetail.Filename IS NOT NULL";
        public static string SELECT_REMIX = "distinct tblDetail.Remix";
        public static string WHERE_REMIX = "tblDetail.Remix IS NOT NULL AND tblDetail.Remix <> ''";
        /// <summary>
        /// DATEADD adds the seconds to SQL Server's base date, and CONVERT style 108 keeps only
        /// hh:mi:ss, so 245 becomes 00:04:05. Lengths of a day or more wrap around: 90061 gives
        /// 01:01:01. The MySQL twin's SEC_TO_TIME gives 00:04:05 for 245 and 25:01:01 for 90061.
        /// </summary>
        public static string SELECT_SONGLENGTH = "distinct CONVERT(NVARCHAR,DATEADD(ss,tblDetail.songlength,0),108), tblDetail.songlength";
        public static string SELECT_SONGLENGTH_MYSQL = "distinct CAST(SEC_TO_TIME(tblDetail.songlength) AS CHAR), tblDetail.songlength";
        /// <summary>
        /// The &gt;= 0 comparison also drops NULL lengths.
        /// </summary>
        public static string WHERE_SONGLENGTH = "tblDetail.songlength >= 0";
        /// <summary>
        /// In T-SQL, '\\' in C# is a single backslash, because SQL Server strings have no escapes.
        /// Trace: path D:\Music\Rock\song.mp3 with root D:\Music. The remainder is \rock\song.mp3,
        /// and CHARINDEX from 3 skips the leading separator and finds 6. SUBSTRING from start 0
        /// with length 6 yields only 5 characters (\rock), and substring(path,9,5) returns \Rock.
        /// Without a backslash, the WHEN branch takes the whole remainder's length from the
        /// original path, keeping its case.
        /// </summary>
        public static string SELECT_LIBRARY = "distinct CASE \r\n" +
"      WHEN CHARINDEX('\\', replace(lower(tblDetail.path), lower('{0}'),''))  <= 0 THEN  \r\n" +
"      \tsubstring(tblDetail.path, len('{0}') +1, Len(substring(replace(lower(tblDetail.path), lower('{0}'),''), 0, len(replace(lower(tblDetail.path), lower('{0}'),'')) +1)))    \r\n" +
"      ELSE substring(tblDetail.path, len('{0}') +1,Len(substring(replace(lower(tblDetail.path), lower('{0}'),''), 0, CHARINDEX('\\', replace(lower(tblDetail.path), lower('{0}'),''), 3)))   ) \r\n" +
"   END AS foldername";
        /// <summary>
        /// Lowering both sides makes the match case-insensitive. The surrounding % lets the root
        /// appear anywhere in the path, not only at its start.
        /// </summary>
        public static string WHERE_LIBRARY = "tblDetail.Path IS NOT NULL AND tblDetail.Path <> '' AND lower(tblDetail.Path) LIKE lower('%{0}%')";
        /// <summary>
        /// For 5,242,880 bytes, dividing by 1024 gives 5120, and dividing by 1000.00 gives 5.12,
        /// kept at two decimals. If filesize is an integer type, SQL Server truncates the first
        /// division. Both twins hold identical text.
        /// </summary>
        public static string SELECT_FILE_SIZE = "distinct CAST((tblDetail.filesize/1024)/1000.00 as DECIMAL(16,2))";
        public static string SELECT_FILE_SIZE_MYSQL = "distinct CAST((tblDetail.filesize/1024)/1000.00 as DECIMAL(16,2))";
        public static string WHERE_FILE_SIZE = "tblDetail.filesize is not null";
        public static string SELECT_BPM = "distinct tblDetail.bpm";
        public static string WHERE_BPM = "tblDetail.bpm is not null";
        public static string SELECT_CURRENT_TRACK = "distinct tblDetail.current_Track";
        public static string WHERE_CURRENT_TRACK = "tblDetail.current_Track is not null";
        public static string SELECT_TOTAL_TRACKS = "distinct tblDetail.Total_Tracks";
        public static string WHERE_TOTAL_TRACKS = "tblDetail.Total_Tracks is not null";
        public static string SELECT_CURRENT_CD = "distinct tblDetail.current_cd";
        public static string WHERE_CURRENT_CD = "tblDetail.current_cd is not null";
        public static string SELECT_TOTAL_CDS = "distinct tblDetail.Total_cds";
        public static string WHERE_TOTAL_CDS = "tblDetail.Total_cds is not null";
        public static string SELECT_ISVBR = "distinct tblDetail.vbr_cbr";
        public static string WHERE_ISVBR = "tblDetail.vbr_cbr is not null";
        public static string SELECT_BITRATE = "distinct tblDetail.bitrate";
        public static string WHERE_BITRATE = "tblDetail.bitrate is not null";
        public static string SELECT_FREQUENCY = "distinct tblDetail.frequency";
        public static string WHERE_FREQUENCY = "tblDetail.frequency is not null";
        public static string SELECT_TEMPO = "distinct tblDetail.tempo";
        public static string WHERE_TEMPO = "tblDetail.tempo is not null AND tblDetail.tempo <> ''";
        public static string SELECT_COMMENT = "distinct tblDetail.comment";
        public static string WHERE_COMMENT = "tblDetail.comment is not null AND tblDetail.comment <> ''";
        public static string SELECT_COMPOSER = "distinct tblDetail.Composer";
        public static string WHERE_COMPOSER = "tblDetail.Composer is not null AND tblDetail.Composer <> ''";
        public static string SELECT_COPYRIGHT = "distinct tblDetail.Copyright";
        public static string WHERE_COPYRIGHT = "tblDetail.Copyright is not null AND tblDetail.Copyright <> ''";
        public static string SELECT_ENCODED_BY = "distinct tblDetail.Encoded_By";
        public static string WHERE_ENCODED_BY = "tblDetail.Encoded_By is not null AND tblDetail.Encoded_By <> ''";
        public static string SELECT_PRODUCED = "distinct tblDetail.produced";
        public static string WHERE_PRODUCED = "tblDetail.produced is not null AND tblDetail.produced <> ''";
        public static string SELECT_LYRICIST = "distinct tblDetail.lyricist";
        public static string WHERE_LYRICIST = "tblDetail.lyricist is not null AND tblDetail.lyricist <> ''";
        public static string SELECT_ALBUM_SUBTITLE = "distinct tblDetail.AlbumSubtitle";
        public static string WHERE_ALBUM_SUBTITLE = "tblDetail.AlbumSubtitle is not null AND tblDetail.AlbumSubtitle <> ''";
        public static string SELECT_LANGUAGE = "distinct tblDetail.lang";
        public static string WHERE_LANGUAGE = "tblDetail.lang is not null AND tblDetail.lang <> ''";
        public static string SELECT_ORG_ARTIST = "distinct tblDetail.org_artist";
        public static string WHERE_ORG_ARTIST = "tblDetail.org_artist is not null AND tblDetail.org_artist <> ''";
        public static string SELECT_ORG_TITLE = "distinct tblDetail.org_title";
        public static string WHERE_ORG_TITLE = "tblDetail.org_title is not null AND tblDetail.org_title <> ''";
        public static string SELECT_ORG_LYRICIST = "distinct tblDetail.org_lyricist";
        public static string WHERE_ORG_LYRICIST = "tblDetail.org_lyricist is not null AND tblDetail.org_lyricist <> ''";
        public static string SELECT_ORG_YEAR = "distinct CAST(tblDetail.orgyear AS NVARCHAR), tblDetail.orgyear";
        public static string SELECT_ORG_YEAR_MYSQL = "distinct CAST(tblDetail.orgyear AS CHAR), tblDetail.orgyear";
        public static string WHERE_ORG_YEAR = "tblDetail.orgyear is not null";
        public static string SELECT_BANDORCH = "distinct tblDetail.band_orch";
        public static string WHERE_BANDORCH = "tblDetail.band_orch is not null AND tblDetail.band_orch <> ''";
        public static string SELECT_CONDUCTOR = "distinct tblDetail.conductor";
        public static string WHERE_CONDUCTOR = "tblDetail.conductor is not null AND tblDetail.conductor <> ''";
        public static string SELECT_ISRC = "distinct tblDetail.isrc";
        public static string WHERE_ISRC = "tblDetail.isrc is not null AND tblDetail.isrc <> ''";
        public static string SELECT_MEDIA = "distinct tblDetail.media";
        public static string WHERE_MEDIA = "tblDetail.media is not null AND tblDetail.media <> ''";
        public static string SELECT_SW_SETTINGS = "distinct tblDetail.software_settings";
        public static string WHERE_SW_SETTINGS = "tblDetail.software_settings is not null AND tblDetail.software_settings <> ''";
        public static string SELECT_ITEMTYPE = "distinct tblDetail.ItemType";
        public static string WHERE_ITEMTYPE = "tblDetail.ItemType is not null AND tblDetail.ItemType <> ''";
        /// <summary>
        /// Only NULL is excluded, so tracks with a counter of 0 are listed.
        /// </summary>
        public static string SELECT_PLAYCOUNTER = "distinct tblDetail.PlayCounter";
        public static string WHERE_PLAYCOUNTER = "tblDetail.PlayCounter is not null";
        /// <summary>
        /// Returns the name only, across all users. SELECT_USER_CATEGORIES further down also
        /// returns the ID and is narrowed by parent and user.
        /// </summary>
        public static string SELECT_CATEGORY = "distinct tblCategories.Category_name";
        public static string WHERE_CATEGORY = "tblCategories.Category_name is not null AND tblCategories.Category_name <> ''";
        public static string SELECT_OBSCURE = "distinct tblDetail.Obscure";
        public static string WHERE_OBSCURE = "tblDetail.Obscure is not null";
        public static string SELECT_CUSTOM1 = "distinct tblDetail.custom1";
        public static string WHERE_CUSTOM1 = "tblDetail.custom1 is not null AND tblDetail.custom1 <> ''";
        public static string SELECT_CUSTOM2 = "distinct tblDetail.custom2";
        public static string WHERE_CUSTOM2 = "tblDetail.custom2 is not null AND tblDetail.custom2 <> ''";
        public static string SELECT_CUSTOM3 = "distinct tblDetail.custom3";
        public static string WHERE_CUSTOM3 = "tblDetail.custom3 is not null AND tblDetail.custom3 <> ''";
        public static string SELECT_CUSTOM4 = "distinct tblDetail.custom4";
        public static string WHERE_CUSTOM4 = "tblDetail.custom4 is not null AND tblDetail.custom4 <> ''";
        public static string SELECT_CUSTOM5 = "distinct tblDetail.custom5";
        public static string WHERE_CUSTOM5 = "tblDetail.custom5 is not null AND tblDetail.custom5 <> ''";
        public static string SELECT_CUSTOM6 = "distinct tblDetail.custom6";
        public static string WHERE_CUSTOM6 = "tblDetail.custom6 is not null AND tblDetail.custom6 <> ''";
        public static string SELECT_CUSTOM7 = "distinct tblDetail.custom7";
        public static string WHERE_CUSTOM7 = "tblDetail.custom7 is not null AND tblDetail.custom7 <> ''";
        public static string SELECT_CUSTOM8 = "distinct tblDetail.custom8";
        public static string WHERE_CUSTOM8 = "tblDetail.custom8 is not null AND tblDetail.custom8 <> ''";
        public static string SELECT_CUSTOM9 = "distinct tblDetail.custom9";
        public static string WHERE_CUSTOM9 = "tblDetail.custom9 is not null AND tblDetail.custom9 <> ''";
        public static string SELECT_CUSTOM10 = "distinct tblDetail.custom10";
        public static string WHERE_CUSTOM10 = "tblDetail.custom10 is not null AND tblDetail.custom10 <> ''";
        /// <summary>
        /// The initial is taken from the publisher column itself, even though the alias says
        /// publisherSortOrder.
        /// </summary>
        public static string SELECT_PUBLISHER_FIRST_LETTER = "distinct SubString(tblDetail.publisher,1,1) as publisherSortOrder";
        public static string WHERE_PUBLISHER_FIRST_LETTER = "tblDetail.publisher is not null AND tblDetail.publisher <> ''";
        public static string SELECT_HAS_LYRICS = "distinct tblDetail.haslyrics";
        public static string WHERE_HAS_LYRICS = "tblDetail.haslyrics is not null";
        public static string SELECT_ADDEDDATE_YEAR = "distinct CAST(DATEPART ( year , tblDetail.AddedDate ) AS NVARCHAR), DATEPART ( year , tblDetail.AddedDate )";
        public static string SELECT_ADDEDDATE_YEAR_MYSQL = "distinct CAST(YEAR(tblDetail.AddedDate ) AS CHAR), YEAR(tblDetail.AddedDate )";
        public static string WHERE_ADDEDDATE_YEAR = "tblDetail.AddedDate is not null AND tblDetail.AddedDate <> ''";
        /// <summary>
        /// Months come back unpadded, so March is 3 rather than 03. The second column keeps the
        /// numeric value.
        /// </summary>
        public static string SELECT_ADDEDDATE_MONTH = "distinct Cast(DATEPART ( month , tblDetail.AddedDate ) AS NVARCHAR), DATEPART ( month , tblDetail.AddedDate )";
        public static string SELECT_ADDEDDATE_MONTH_MYSQL = "distinct Cast(MONTH(tblDetail.AddedDate) AS CHAR), MONTH(tblDetail.AddedDate)";
        public static string WHERE_ADDEDDATE_MONTH = "tblDetail.AddedDate is not null AND tblDetail.AddedDate <> ''";
        public static string SELECT_ADDEDDATE_DAY = "distinct CAST(DATEPART ( day , tblDetail.AddedDate ) AS NVARCHAR), DATEPART ( day , tblDetail.AddedDate )";
        public static string SELECT_ADDEDDATE_DAY_MYSQL = "distinct CAST(DAY(tblDetail.AddedDate ) AS CHAR), DAY(tblDetail.AddedDate )";
        public static string WHERE_ADDEDDATE_DAY = "tblDetail.AddedDate is not null AND tblDetail.AddedDate <> ''";
        /// <summary>
        /// The three playing-history conditions each need one {0}, a user ID, compared with
        /// tblHistory.User_ID.
        /// </summary>
        public static string SELECT_PLAYINGHISTORY_YEAR = "distinct CAST(DATEPART ( year , tblHistory.PlayedDate ) AS NVARCHAR), DATEPART ( year , tblHistory.PlayedDate)";
        public static string SELECT_PLAYINGHISTORY_YEAR_MYSQL = "distinct CAST(YEAR(tblHistory.PlayedDate ) AS CHAR), YEAR(tblHistory.PlayedDate)";
        public static string WHERE_PLAYINGHISTORY_YEAR = "tblHistory.PlayedDate is not null AND tblHistory.PlayedDate <> '' AND tblHistory.User_ID = {0}";
        public static string SELECT_PLAYINGHISTORY_MONTH = "distinct CAST(DATEPART ( month , tblHistory.PlayedDate ) AS NVARCHAR), DATEPART ( month , tblHistory.PlayedDate)";
        public static string SELECT_PLAYINGHISTORY_MONTH_MYSQL = "distinct CAST(MONTH (tblHistory.PlayedDate ) AS CHAR), MONTH (tblHistory.PlayedDate)";
        public static string WHERE_PLAYINGHISTORY_MONTH = "tblHistory.PlayedDate is not null AND tblHistory.PlayedDate <> '' AND tblHistory.User_ID = {0}";
        public static string SELECT_PLAYINGHISTORY_DAY = "distinct CAST(DATEPART ( day , tblHistory.PlayedDate ) AS NVARCHAR), DATEPART ( day , tblHistory.PlayedDate)";
        public static string SELECT_PLAYINGHISTORY_DAY_MYSQL = "distinct CAST(DAY (tblHistory.PlayedDate ) AS CHAR), DAY (tblHistory.PlayedDate)";
        public static string WHERE_PLAYINGHISTORY_DAY = "tblHistory.PlayedDate is not null AND tblHistory.PlayedDate <> '' AND tblHistory.User_ID = {0}";
        /// <summary>
        /// Style 103 formats day/month/four-digit year with zero-padded day and month, and the
        /// MySQL pattern %d/%m/%Y produces the same layout. Only this text column is returned, with
        /// no raw date beside it.
        /// </summary>
        public static string SELECT_LASTPLAYED = "distinct convert(NVARCHAR, tblDetail.LastPlayed, 103)";
        public static string SELECT_LASTPLAYED_MYSQL = "distinct CAST(date_format(tblDetail.LastPlayed, '%d/%m/%Y') AS CHAR)";
        public static string WHERE_LASTPLAYED = "tblDetail.LastPlayed is not null AND tblDetail.LastPlayed <> ''";
        /// <summary>
        /// File-date fragments read tblDetail.LastModified, split into year, month and day in the
        /// same way as the added-date group.
        /// </summary>
        public static string SELECT_FILEDATE_YEAR = "distinct CAST(DATEPART ( year , tblDetail.LastModified ) AS NVARCHAR), DATEPART ( year , tblDetail.LastModified )";
        public static string SELECT_FILEDATE_YEAR_MYSQL = "distinct CAST(YEAR (tblDetail.LastModified ) AS CHAR), YEAR (tblDetail.LastModified )";
        public static string WHERE_FILEDATE_YEAR = "tblDetail.LastModified is not null AND tblDetail.LastModified <> ''";
        public static string SELECT_FILEDATE_MONTH = "distinct CAST(DATEPART ( month , tblDetail.LastModified ) AS NVARCHAR), DATEPART ( month , tblDetail.LastModified )";
        public static string SELECT_FILEDATE_MONTH_MYSQL = "distinct CAST(MONTH (tblDetail.LastModified ) AS CHAR), MONTH (tblDetail.LastModified )";
        public static string WHERE_FILEDATE_MONTH = "tblDetail.LastModified is not null AND tblDetail.LastModified <> ''";
        public static string SELECT_FILEDATE_DAY = "distinct CAST(DATEPART ( day , tblDetail.LastModified ) AS NVARCHAR), DATEPART ( day , tblDetail.LastModified )";
        public static string SELECT_FILEDATE_DAY_MYSQL = "distinct CAST(DAY (tblDetail.LastModified ) AS CHAR), DAY (tblDetail.LastModified )";
        public static string WHERE_FILEDATE_DAY = "tblDetail.LastModified is not null AND tblDetail.LastModified <> ''";
        /// <summary>
        /// Each untagged text condition is an unparenthesised OR. When another condition is ANDed
        /// onto it, it must be wrapped in parentheses, because AND binds tighter than OR.
        /// </summary>
        public static string WHERE_UNTAGGED_TITLE = "tblDetail.title is null OR tblDetail.title = ''";
        public static string WHERE_UNTAGGED_ARTIST = "tblDetail.artist is null OR tblDetail.artist = ''";
        public static string WHERE_UNTAGGED_ALBUM = "tblDetail.album is null OR tblDetail.album = ''";
        public static string WHERE_UNTAGGED_GENRE = "tblDetail.genre is null OR tblDetail.genre = ''";
        /// <summary>
        /// This matches only rating rows that exist for user {0} and hold a NULL rating. Tracks
        /// with no rating row for that user are not matched.
        /// </summary>
        public static string WHERE_UNTAGGED_RATING = "tblRating.Rating IS NULL AND tblRating.User_Id = {0}";
        public static string WHERE_UNTAGGED_MOOD = "tblDetail.mood is null OR tblDetail.mood = ''";
        public static string WHERE_UNTAGGED_SITUATION = "tblDetail.situation is null OR tblDetail.situation = ''";
        public static string WHERE_UNTAGGED_TEMPO = "tblDetail.tempo is null OR tblDetail.tempo = ''";
        public static string WHERE_UNTAGGED_RELEASETYPE = "tblDetail.releaseType is null";
        public static string WHERE_UNTAGGED_RECYEAR = "tblDetail.recyear is null";
        public static string WHERE_UNTAGGED_RELYEAR = "tblDetail.relyear is null";
        public static string WHERE_UNTAGGED_QUALITY = "tblDetail.quality is null";

        /// <summary>
        /// Favourite conditions take a user ID in {0}, each against its own rating table: tracks,
        /// artists or albums.
        /// </summary>
        public static string WHERE_FAV_TRACK = "tblRating.isfavourite Is not null AND tblRating.isfavourite = 1 AND tblRating.User_Id = {0}";
        public static string WHERE_FAV_ARTIST = "tblArtistRating.isfavourite = 1 AND tblArtistRating.User_Id = {0}";
        public static string WHERE_FAV_ALBUM = "tblAlbumRating.isfavourite = 1 AND tblAlbumRating.User_Id = {0}";

        // My Computer

        public static string SELECT_MY_COMPUTER = "distinct SUBSTRING(tblDetail.path, 0, charindex('\\', tblDetail.path,3))";
        /// <summary>
        /// Paired with the select just above, CHARINDEX from position 3 finds the first backslash
        /// after the first two characters. D:\Music\a gives 3, and SUBSTRING from 0 returns D:. A
        /// path \\srv\a gives 6 and returns \\srv.
        /// </summary>
        public static string WHERE_MY_COMPUTER = " tblDetail.path  is not null AND tblDetail.path <> ''";

        //available items
        public static string SELECT_UNAVAILABLE_ITEMS = "distinct SUBSTRING(tblDetail.path, 0, charindex('\\', tblDetail.path,3))";
        /// <summary>
        /// Uses the same SQL as the My Computer pair, giving one row per drive or share prefix.
        /// </summary>
        public static string WHERE_UNAVAILABLE_ITEMS = "tblDetail.path  is not null AND tblDetail.path <> ''";


        //user categories
        public static string SELECT_USER_CATEGORIES = "distinct tblCategories.Category_name, tblCategories.Category_ID";
        /// <summary>
        /// Takes two format arguments in order: {0} is the parent category ID and {1} is the user
        /// ID.
        /// </summary>
        public static string WHERE_USER_CATEGORIES =  "tblCategories.Category_name  is not null AND tblCategories.Category_name  <> '' and tblCategories.Category_parent_ID = {0} AND tblCategories.User_ID = {1}";


        // added date
        public static string SELECT_ADDED_DATE = "distinct convert(NVARCHAR, tblDetail.addeddate, 103)";
        /// <summary>
        /// Same day/month/year text layout as the last-played pair, applied to the added date.
        /// </summary>
        public static string SELECT_ADDED_DATE_MYSQL = "distinct CAST(date_format(tblDetail.addeddate, '%d/%m/%Y') AS CHAR)";
        public static string WHERE_ADDED_DATE = "tblDetail.addeddate  is not null AND tblDetail.addeddate  <> ''";

        //catlog_id
        public static string SELECT_CATALOG_NUMBER = "distinct tblDetail.catalog_id ";
        /// <summary>
        /// Catalog numbers that are NULL or empty are excluded.
        /// </summary>
        public static string WHERE_CATALOG_NUMBER = "tblDetail.catalog_id IS NOT NULL AND tblDetail.catalog_id <> ''";

        //Link - Favorit track
        public static string SELECT_FAV_TRACK = "distinct tblDetail.title";
        /// <summary>
        /// Returns one deduplicated first character of TitleSortOrder per row. It is meant to be
        /// used with the favourite-track first-letter condition.
        /// </summary>
        public static string SELECT_FAV_TRACK_FIRSTLETTER = "distinct SubString(tblDetail.TitleSortOrder,1,1) TitleSortOrder";


        //Link - Favorit Artist
        public static string SELECT_FAV_ARTIST = "distinct tblArtists.ArtistName";

        //Link - Favorit Album
        public static string SELECT_FAV_ALBUM = "distinct tblAlbums.AlbumName";
    }
}
