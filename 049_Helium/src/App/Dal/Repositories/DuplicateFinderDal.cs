/*
 * Reads track, reference-id, template-list and album rows from one library's database for
 * duplicate finding, and maps them into Detail, ReferenceData and Album objects. Each public
 * method opens its own Connection from the LibraryConnection, builds a command through
 * CommandFactory for that database type, runs it, and hands the reader to a mapper that reads
 * columns by position. The mappers depend on the column order of the SQL constants, so a change to
 * a SELECT list must be matched in the matching mapper. The methods share no state between calls,
 * and DuplicateFinderMode.ArtistTitleMode switches the track queries from title ordering to
 * artist-then-title ordering.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using Helium.App.Dal.Interfaces;
using Helium.App.Dal.Repositories.DuplicateFinder;
using Helium.App.Models.Types.DuplicateFinder;
using Helium.Dal.Core;

namespace Helium.App.Dal.Repositories
{
    /// <summary>
    ///     This class contains read methods for tracks, albums and related entities used for duplicate finding in the library database
    /// </summary>
    public class DuplicateFinderDal : IDuplicateFinderDal
    {
        #region SQLStrings

        #region Sql


        /// <summary>
        /// Lists top-level tracks (Parent_Detail_ID null) with a non-empty title, across all users.
        /// DISTINCT covers all thirteen columns including Rating, so a track whose rating rows hold
        /// two different values comes back twice. A track with no tblRating row is dropped by the
        /// inner join. Rows are sorted by title, then song length, so equal titles sit next to each
        /// other.
        /// </summary>
        private const string SqlDupeNou =
              "SELECT DISTINCT tblDetail.Detail_ID, tblDetail.title, tblDetail.artist, tblDetail.songlength, " +
              "tblDetail.Bitrate, tblDetail.Path, tblDetail.Remix, tblDetail.Subtitle, tblDetail.FileName, tblDetail.Album, "+
              "tblDetail.RelYear, tblDetail.Genre, tblRating.Rating FROM tblDetail INNER JOIN tblRating ON tblDetail.Detail_ID = "+
              "tblRating.Detail_ID WHERE  (tblDetail.title <> '') and (tblDetail.Parent_Detail_ID IS NULL) ORDER BY tblDetail.title, tblDetail.songlength ";

        private const string SqlDupe = "SELECT DISTINCT tblDetail.Detail_ID, tblDetail.title, tblDetail.artist, tblDetail.songlength, " +
            "tblDetail.Bitrate, tblDetail.Path, tblDetail.Remix, tblDetail.Subtitle, tblDetail.FileName, tblDetail.Album, "+
            "tblDetail.RelYear, tblDetail.Genre, tblRating.Rating FROM tblDetail INNER JOIN tblRating ON tblDetail.Detail_ID = "+
            "tblRating.Detail_ID WHERE  (tblDetail.title <> '') and (tblDetail.Parent_Detail_ID IS NULL) and (tblRating.User_ID = @userId) ORDER BY tblDetail.title, tblDetail.songlength ";

        /// <summary>
        /// Same columns as SqlDupeNou, but sorted by artist first, so rows group by artist and then
        /// by title and song length within each artist.
        /// </summary>
        private const string SqlDupeArtTitNou = "SELECT DISTINCT tblDetail.Detail_ID, tblDetail.title, tblDetail.artist, "+
              "tblDetail.songlength, tblDetail.Bitrate, tblDetail.Path, tblDetail.Remix, tblDetail.Subtitle, tblDetail.FileName, "+
              "tblDetail.Album, tblDetail.RelYear, tblDetail.Genre, tblRating.Rating FROM tblDetail INNER JOIN tblRating "+
              "ON tblDetail.Detail_ID = tblRating.Detail_ID WHERE  (tblDetail.title <> '') and (tblDetail.Parent_Detail_ID IS NULL) ORDER BY tblDetail.Artist, tblDetail.title, tblDetail.songlength ";

        private const string SqlDupeArtTit = "SELECT DISTINCT tblDetail.Detail_ID, tblDetail.title, tblDetail.artist, "+
              "tblDetail.songlength, tblDetail.Bitrate, tblDetail.Path, tblDetail.Remix, tblDetail.Subtitle, tblDetail.FileName, "+
              "tblDetail.Album, tblDetail.RelYear, tblDetail.Genre, tblRating.Rating FROM tblDetail INNER JOIN tblRating "+
              "ON tblDetail.Detail_ID = tblRating.Detail_ID WHERE  (tblDetail.title <> '') and (tblDetail.Parent_Detail_ID IS NULL) and (tblRating.User_ID = @userId) ORDER BY tblDetail.Artist, tblDetail.title, tblDetail.songlength ";

        private const string SqlDupeCnt = "SELECT DISTINCT count(tblDetail.Detail_ID) FROM tblDetail INNER JOIN " +
                                          "tblRating ON tblDetail.Detail_ID = tblRating.Detail_ID WHERE  " +
                                          "(tblDetail.title <> '') and (tblDetail.Parent_Detail_ID IS NULL) and (tblRating.User_ID = @userId) ";

        private const string SqlDupeArtTitCnt = "SELECT DISTINCT count(tblDetail.Detail_ID) FROM tblDetail INNER JOIN " +
                                                "tblRating ON tblDetail.Detail_ID = tblRating.Detail_ID WHERE  " +
                                                "(tblDetail.title <> '') and (tblDetail.Parent_Detail_ID IS NULL) and (tblRating.User_ID = @userId) ";

        /// <summary>
        /// User-independent count over the same join and filters as SqlDupeNou, counting every
        /// joined row.
        /// </summary>
        private const string SqlDupeCntNou = "SELECT DISTINCT count(tblDetail.Detail_ID) FROM tblDetail " +
                                          "INNER JOIN tblRating ON tblDetail.Detail_ID = tblRating.Detail_ID WHERE  " +
                                          "(tblDetail.title <> '') and (tblDetail.Parent_Detail_ID IS NULL) ";

        private const string SqlDupeArtTitCntNou = "SELECT DISTINCT count(tblDetail.Detail_ID) FROM tblDetail INNER JOIN " +
                                                "tblRating ON tblDetail.Detail_ID = tblRating.Detail_ID WHERE  " +
                                                "(tblDetail.title <> '') and (tblDetail.Parent_Detail_ID IS NULL)";


        /// <summary>
        /// This returns only three columns. The reference reader then leaves the album id at -1.
        /// </summary>
        public const string SqlGetTracksIds =
                     @"SELECT tblID.IDType, tblID.ID, tblID.ReferenceID FROM tblID 
                        WHERE (tblID.IDType = 1 OR tblID.IDType = 3 OR tblID.IDType = 5) 
                        ORDER BY tblID.IDType";

        /// <summary>
        /// Adds IDType 0 and the track's Album_ID as a fourth column. The inner join keeps only ids
        /// whose ReferenceID matches a tblDetail row. Sorting by IDType keeps the rows of each type
        /// together.
        /// </summary>
        public const string SqlGetIds =
                     @"SELECT tblID.IDType, tblID.ID, tblID.ReferenceID, tblDetail.Album_ID FROM tblID 
                        INNER JOIN tblDetail ON tblDetail.Detail_ID = tblID.ReferenceID
                        WHERE (tblID.IDType = 0 OR tblID.IDType = 1 OR tblID.IDType = 3 OR tblID.IDType = 5)
                        ORDER BY tblID.IDType";


        /// <summary>
        /// Returns detail id, album id and the id value of every IDType 5 row, in that column
        /// order. Rows are sorted by album, so all ids of one album are adjacent.
        /// </summary>
        public const string SqlGetIdsForDuplicateAlbums =
                            @"SELECT tblDetail.Detail_ID, tblDetail.Album_ID, tblID.ID FROM tblDetail 
                                INNER JOIN tblID ON tblDetail.Detail_ID = tblID.ReferenceID WHERE (tblID.IDType = 5) Order by tblDetail.Album_ID";

        /// <summary>
        /// ExecuteScalar reads only the first column of the first row, so a single TemplateData
        /// value is used. SqlSpecialWordList below is read the same way.
        /// </summary>
        public const string SqlGetSoundexBlackList = @"SELECT TemplateData FROM tbltemplates Where TemplateType = 'soundexblacklist'";

        public const string SqlSpecialWordList = @"SELECT TemplateData FROM tbltemplates Where TemplateType = 'specialwordlist'";



        #endregion


        #region AlbumDuplicatesSQL

        private const string GetAllAlbums =
            "SELECT Album_ID ,AlbumName ,AlbumSortorder ,AlbumSubtitle ,AlbumArtist ,"+
            "AlbumPicture ,ThumbSize ,AlbumPicturePath,AlbumLabel ,TotalItems ,TotalLength "+
            ",TotalSize ,Releasetype ,ReleaseYear ,PartOfSeries ,TotalCDs ,Hidden,LendOutDate "+
            ",LendOutTo ,Downloaded ,ArtistSortOrder ,AlbumPath ,AddedDateFROM tblAlbums WHERE  "+
            "(tblAlbums.AlbumName <> '') AND tblAlbums.Hidden <> 1 ORDER "+
            "BY tblAlbums.AlbumName, tblAlbums.AlbumSortorder";


        /// <summary>
        /// One row per album that has at least one tblDetail row, with the average bitrate of its
        /// tracks as the thirteenth column. There is no WHERE clause, so hidden albums and albums
        /// with an empty name are included. The GROUP BY lists every selected album column, as the
        /// aggregate requires.
        /// </summary>
        public const string SqlDupeAlb =
                @"SELECT distinct tblAlbums.Album_ID, tblAlbums.AlbumName, 
                tblAlbums.AlbumSubtitle, tblAlbums.AlbumArtist, 
                tblAlbums.TotalItems, tblAlbums.TotalLength, 
                tblAlbums.TotalSize, tblAlbums.Releasetype, 
                tblAlbums.ReleaseYear, tblAlbums.PartOfSeries, 
                tblAlbums.TotalCDs, tblAlbums.AlbumPath, Avg(tblDetail.bitrate) 
                FROM tblAlbums INNER JOIN tblDetail ON tblAlbums.Album_ID = tblDetail.Album_ID 
                GROUP BY tblAlbums.Album_ID, tblAlbums.AlbumName, tblAlbums.AlbumSubtitle, 
                tblAlbums.AlbumArtist, tblAlbums.TotalItems, tblAlbums.TotalLength, 
                tblAlbums.TotalSize, tblAlbums.Releasetype, tblAlbums.ReleaseYear, 
                tblAlbums.PartOfSeries, tblAlbums.TotalCDs, tblAlbums.AlbumPath ";


        /// <summary>
        /// Counts non-hidden albums with a non-empty name.
        /// </summary>
        public const string SqlDupeAlbCnt =
                @"SELECT DISTINCT count(tblAlbums.Album_ID)FROM tblAlbums 
                WHERE  (tblAlbums.AlbumName <> '')  AND tblAlbums.Hidden <> 1";



        #endregion

        #endregion

        #region TrackDuplicates 

        /// <summary>
        /// Counts candidate tracks across all users. It uses the artist-title count string for
        /// ArtistTitleMode and the plain one for any other mode. On failure the message is written
        /// to the console and the exception is rethrown, so a caller never receives -1 from this
        /// overload.
        /// </summary>
        public int GetCount(DuplicateFinderMode mode, LibraryConnection library)
        {
            using (var conn = new Connection(library.ConnectionData))
            {
                var cmd = CommandFactory.GetCommand(library.ConnectionData.DatabaseType, SqlDupeCntNou, conn);

                if (mode == DuplicateFinderMode.ArtistTitleMode)
                    cmd = CommandFactory.GetCommand(library.ConnectionData.DatabaseType, SqlDupeArtTitCntNou, conn);


                var count = 0;
                try
                {
                    conn.DatabaseConnection.Open();
                    // The scalar is unboxed only when it is an Int32. Null, or any other numeric
                    // type such as a 64-bit count, gives 0.
                    count = (cmd.ExecuteScalar() as int?) ?? 0;

                }
                catch (Exception ex)
                {
                    Console.WriteLine(ex.Message);
                    count = -1;
                    throw;
                }

                return count;
            }
        }

        /// <summary>
        /// Per-user count. Unlike the overload above, a failure is logged and returned as -1 rather
        /// than thrown, so callers must treat a negative result as an error.
        /// </summary>
        public int GetCount(int userId, DuplicateFinderMode mode, LibraryConnection library)
        {
            using (var conn = new Connection(library.ConnectionData))
            {
                var cmd = CommandFactory.GetCommand(library.ConnectionData.DatabaseType, SqlDupeCnt, conn);

                if (mode == DuplicateFinderMode.ArtistTitleMode)
                    cmd = CommandFactory.GetCommand(library.ConnectionData.DatabaseType, SqlDupeArtTitCnt, conn);

                // The parameter is created from the command, so it belongs to the provider
                // CommandFactory chose. Its name @userId matches the placeholder in both count
                // strings.
                var param = cmd.CreateParameter();
                param.ParameterName = "@userId";
                param.Value = userId;
                cmd.Parameters.Add(param);
                int count;
                try
                {
                    conn.DatabaseConnection.Open();
                    count = (cmd.ExecuteScalar() as int?) ?? 0;

                }
                catch (Exception ex)
                {
                    Console.WriteLine(ex.Message);
                    count = -1;
                }

                return count;
            }
        }


        /// <summary>
        /// Loads candidate tracks for all users. Any exception is written to the console and
        /// swallowed, so the caller gets an empty list, or the rows read before the failure, with
        /// no error signal.
        /// </summary>
        public List<Detail> GetDetails(DuplicateFinderMode mode, LibraryConnection library)
        {
            var dups = new List<Detail>();
            using (var conn = new Connection(library.ConnectionData))
            {
                var cmd = CommandFactory.GetCommand(library.ConnectionData.DatabaseType, SqlDupeNou, conn);

                if (mode == DuplicateFinderMode.ArtistTitleMode)
                    cmd = CommandFactory.GetCommand(library.ConnectionData.DatabaseType, SqlDupeArtTitNou, conn);


                try
                {
                    conn.DatabaseConnection.Open();

                    IDataReader reader = cmd.ExecuteReader();

                    // Rows are appended to dups as they are read. A failure part way through
                    // therefore still leaves the earlier rows in the returned list.
                    GetValues(reader, dups, library);


                }
                catch (Exception ex)
                {
                    Console.WriteLine(ex.Message);
                }
            }

            return dups;
        }

        /// <summary>
        /// Per-user variant of GetDetails. Here exceptions are rethrown after logging, so the list
        /// is returned only when the whole read succeeded.
        /// </summary>
        public List<Detail> GetDetailsForUser(int userId, DuplicateFinderMode mode, LibraryConnection library)
        {
            var dups = new List<Detail>();
            using (var conn = new Connection(library.ConnectionData))
            {
                var cmd = CommandFactory.GetCommand(library.ConnectionData.DatabaseType, SqlDupe, conn);

                if (mode == DuplicateFinderMode.ArtistTitleMode)
                    cmd = CommandFactory.GetCommand(library.ConnectionData.DatabaseType, SqlDupeArtTit, conn);

                var param = cmd.CreateParameter();
                param.ParameterName = "@userId";
                param.Value = userId;
                cmd.Parameters.Add(param);
                try
                {
                    conn.DatabaseConnection.Open();

                    IDataReader reader = cmd.ExecuteReader();

                    GetValues(reader, dups, library);


                }
                catch (Exception ex)
                {
                    Console.WriteLine(ex.Message);
                    throw;
                }
            }

            return dups;
        }

        /// <summary>
        /// Maps each row by ordinal to a Detail, following the thirteen-column order shared by the
        /// four track queries. Numeric columns fall back to 0 through DalUtils, and every Detail is
        /// stamped with the id and name of the library it came from. There is no per-row catch, so
        /// a conversion that throws ends the loop and propagates to the caller.
        /// </summary>
        private static void GetValues(IDataReader reader, ICollection<Detail> dups, LibraryConnection library)
        {
            while (reader.Read())
            {
                var dup = new Detail
                {
                    Id = DalUtils.GetInt(reader[0], 0),
                    Title = DalUtils.GetString(reader[1]),
                    Artist = DalUtils.GetString(reader[2]),
                    Songlength = DalUtils.GetInt(reader[3], 0),
                    Bitrate = DalUtils.GetInt16(reader[4], 0),
                    Path = DalUtils.GetString(reader[5]),
                    Remix = DalUtils.GetString(reader[6]),
                    Subtitle = DalUtils.GetString(reader[7]),
                    Filename = DalUtils.GetString(reader[8]),
                    Album = DalUtils.GetString(reader[9]),
                    RelYear = DalUtils.GetInt16(reader[10], 0),
                    Genre = DalUtils.GetString(reader[11]),
                    Rating = DalUtils.GetByte(reader[12]),
                    LibraryId = library.LibraryId,
                    LibraryName = library.LibraryName
                };

                dups.Add(dup);
            }
        }

        /// <summary>
        /// Builds the reference-id collection for one library. With getAll true it reads SqlGetIds
        /// (IDTypes 0, 1, 3 and 5, with album ids). Otherwise it reads SqlGetTracksIds (IDTypes 1,
        /// 3 and 5, album id left at -1). Both feed the same mapper, which tells them apart by
        /// column count.
        /// </summary>
        public HeliumReferenceCollection GetIdList(LibraryConnection library, bool getAll)
        {
            var list = new HeliumReferenceCollection(library.LibraryId);
            using (var conn = new Connection(library.ConnectionData))
            {
                var sql = getAll ? SqlGetIds : SqlGetTracksIds;
                var cmd = CommandFactory.GetCommand(library.ConnectionData.DatabaseType, sql, conn);

                try
                {
                    conn.DatabaseConnection.Open();

                    using (var reader = cmd.ExecuteReader())
                    {
                        GetValues(reader, list);
                    }
                }
                catch (Exception ex)
                {
                    Console.WriteLine(ex.Message);
                    throw;
                }
            }

            return list;
        }

        /// <summary>
        /// Returns null when no soundexblacklist row exists or its data is not a string. Otherwise
        /// the comma-separated text is split and each entry is upper-cased with the invariant
        /// culture, so 'ab,Cd' becomes AB and CD. Entries are not trimmed, so 'ab, cd' yields ' CD'
        /// with a leading space. An empty string yields a list holding one empty entry.
        /// </summary>
        public SoundexBlackList GetSoundexBlackList(LibraryConnection library)
        {
            SoundexBlackList bl = null;
            using (var conn = new Connection(library.ConnectionData))
            {
                var cmd = CommandFactory.GetCommand(library.ConnectionData.DatabaseType, SqlGetSoundexBlackList, conn);

                try
                {
                    conn.DatabaseConnection.Open();
                    var soundexBlackListString = cmd.ExecuteScalar() as string;

                    if (soundexBlackListString != null)
                    {
                        // Split always returns at least one element, so once the text is non-null
                        // a list is built and tagged with the library id.
                        var soundexArray = soundexBlackListString.Split(new[] { ',' });
                        if (soundexArray != null && soundexArray.Length > 0)
                        {
                            bl = new SoundexBlackList();
                            var tmpArray = soundexArray.ToList();
                            bl.LibraryBlackList = tmpArray.ConvertAll(s => s.ToUpperInvariant());
                            bl.LibraryId = library.LibraryId;
                        }
                    }

                }
                catch (Exception ex)
                {
                    Console.WriteLine(ex.Message);
                    throw;
                }
            }

            return bl;
        }

        /// <summary>
        /// Reads the specialwordlist template with the same rules as GetSoundexBlackList. It
        /// returns null when the value is absent; otherwise it holds the comma-split, upper-cased
        /// entries and the library id.
        /// </summary>
        public WordSpecializationList GetSpecialWordList(LibraryConnection library)
        {
            WordSpecializationList bl = null;
            using (var conn = new Connection(library.ConnectionData))
            {
                var cmd = CommandFactory.GetCommand(library.ConnectionData.DatabaseType, SqlSpecialWordList, conn);

                try
                {
                    conn.DatabaseConnection.Open();
                    var soundexBlackListString = cmd.ExecuteScalar() as string;

                    if (soundexBlackListString != null)
                    {
                        var soundexArray = soundexBlackListString.Split(new[] { ',' });
                        if (soundexArray != null && soundexArray.Length > 0)
                        {
                            bl = new WordSpecializationList();
                            var tmpArray = soundexArray.ToList();
                            bl.SpecializationList = tmpArray.ConvertAll(s => s.ToUpperInvariant());
                            bl.LibraryId = library.LibraryId;
                        }
                    }

                }
                catch (Exception ex)
                {
                    Console.WriteLine(ex.Message);
                    throw;
                }
            }

            return bl;
        }

        /// <summary>
        /// Runs SqlGetIdsForDuplicateAlbums and delegates mapping to the public reader overload.
        /// The collection created first is replaced by the one that overload builds, and both carry
        /// the same library id. Errors are logged and rethrown.
        /// </summary>
        public HeliumReferenceCollection GetIdsForDuplicateAlbums(LibraryConnection library)
        {
            var list = new HeliumReferenceCollection(library.LibraryId);
            using (var conn = new Connection(library.ConnectionData))
            {
                var cmd = CommandFactory.GetCommand(library.ConnectionData.DatabaseType, SqlGetIdsForDuplicateAlbums, conn);

                try
                {
                    conn.DatabaseConnection.Open();

                    using (var reader = cmd.ExecuteReader())
                    {
                        list = GetIdsForDuplicateAlbums(reader, library.LibraryId);
                    }
                }
                catch (Exception ex)
                {
                    Console.WriteLine(ex.Message);
                    throw;
                }
            }

            return list;
        }

        /// <summary>
        ///     Retrieves Album Ids In Tracks
        /// </summary>
        /// <param name="reader"></param>
        /// <param name="libraryId"></param>
        /// <returns></returns>
        public HeliumReferenceCollection GetIdsForDuplicateAlbums(IDataReader reader, int libraryId)
        {
            // Columns are taken in the order the SELECT supplies them: detail id, album id, id
            // value. The type is the IDType 5 the query filters on. A row that cannot be converted
            // ends the loop, and earlier rows are kept.
            var collection = new HeliumReferenceCollection(libraryId);
            while (reader.Read())
            {
                try
                {
                    var refId = DalUtils.GetInt(reader[0], -1);
                    var albumId = DalUtils.GetInt(reader[1], -1);
                    var id = DalUtils.GetString(reader[2]);

                    var refData = new ReferenceData { Id = id, RefId = refId, TypeId = 5, AlbumId = albumId };
                    collection.ReferenceData.Add(refData);
                }
                catch
                {
                    break;
                }
            }

            return collection;
        }

        /// <summary>
        /// Reads IDType, the id value and ReferenceID from the first three columns, which both id
        /// queries supply. A conversion failure returns at once, keeping the rows already added and
        /// skipping the rest.
        /// </summary>
        private static void GetValues(IDataReader reader, HeliumReferenceCollection list)
        {
            while (reader.Read())
            {
                try
                {
                    var type = DalUtils.GetInt(reader[0], -1);
                    var id = DalUtils.GetString(reader[1]);
                    var refId = DalUtils.GetInt(reader[2], -1);
                    // The fourth column is the track's Album_ID and is stored in AlbumId. It
                    // defaults to -1 when the column is null or absent.
                    var rank = reader.FieldCount > 3 ? DalUtils.GetInt(reader[3], -1) : -1;

                    var refData = new ReferenceData { Id = id, RefId = refId, TypeId = type, AlbumId = rank};

                    list.ReferenceData.Add(refData);

                }
                catch
                {
                    return;
                }
            }
        }

        #endregion

        #region AlbumDuplicates 


        /// <summary>
        /// Counts albums with SqlDupeAlbCnt in both modes. On failure the message is logged and the
        /// exception is rethrown, so -1 does not reach the caller.
        /// </summary>
        public int GetAlbumCount(DuplicateFinderMode mode, LibraryConnection library)
        {
            using (var conn = new Connection(library.ConnectionData))
            {
                var cmd = CommandFactory.GetCommand(library.ConnectionData.DatabaseType, SqlDupeAlbCnt, conn);

                if (mode == DuplicateFinderMode.ArtistTitleMode)
                    cmd = CommandFactory.GetCommand(library.ConnectionData.DatabaseType, SqlDupeAlbCnt, conn);


                int count = 0;
                try
                {
                    conn.DatabaseConnection.Open();
                    count = (cmd.ExecuteScalar() as int?) ?? 0;

                }
                catch (Exception ex)
                {
                    Console.WriteLine(ex.Message);
                    count = -1;
                    throw;
                }

                return count;
            }
        }



        /// <summary>
        /// Loads albums with their average track bitrate through SqlDupeAlb. The reader is disposed
        /// before the connection closes, and errors are logged and rethrown.
        /// </summary>
        public List<Album> GetAlbums(DuplicateFinderMode mode, LibraryConnection library)
        {
            var dupes = new List<Album>();
            using (var conn = new Connection(library.ConnectionData))
            {
                var cmd = CommandFactory.GetCommand(library.ConnectionData.DatabaseType, SqlDupeAlb, conn);
                try
                {
                    conn.DatabaseConnection.Open();

                    using (IDataReader reader = cmd.ExecuteReader())
                    {
                        GetValues(reader, dupes, library);
                    }

                }
                catch (Exception ex)
                {
                    Console.WriteLine(ex.Message);
                    throw;
                }
            }

            return dupes;
        }

        /// <summary>
        /// Maps each SqlDupeAlb row by ordinal, with the average bitrate in the last column. Unlike
        /// the reference mappers, a row that fails is logged and skipped, and reading continues
        /// with the next row.
        /// </summary>
        private static void GetValues(IDataReader reader, ICollection<Album> dupes, LibraryConnection library)
        {
            var albumId = -1;
            while (reader.Read())
            {
                try
                {
                    // GetInt32 is called directly rather than through DalUtils, so a null or
                    // non-Int32 id throws into the per-row catch. albumId lives outside the loop
                    // so that the catch can name an id in its message.
                    albumId = reader.GetInt32(0);
                    var dup = new Album
                    {
                        AlbumId = albumId,
                        Title = DalUtils.GetString(reader[1]),
                        SubTitle = DalUtils.GetString(reader[2]),
                        AlbumArtist = DalUtils.GetString(reader[3]),
                        AlbumItems = DalUtils.GetInt(reader[4], 0),
                        AlbumLength = DalUtils.GetInt(reader[5], 0),
                        AlbumSize = DalUtils.GetInt(reader[6], 0),
                        ReleaseType = DalUtils.GetByte(reader[7]),
                        ReleaseYear = DalUtils.GetInt(reader[8], 0),
                        PartOfSeries = DalUtils.GetString(reader[9]),
                        AlbumNumberOfDiscs = DalUtils.GetInt(reader[10], 0),
                        AlbumPath = DalUtils.GetString(reader[11]),
                        LibraryId = library.LibraryId,
                        LibraryName = library.LibraryName,
                        Bitrate = DalUtils.GetInt(reader[12], 0)
                    };
                    // Set Combined Title
                    dup.CombinedTitle = DalUtils.GetAlbumTitleString(dup.Title, dup.SubTitle);



                    dupes.Add(dup);

                }
                catch (Exception)
                {
                    Console.Write($"Album with id {albumId} could not be read");

                }

            }
        }
        #endregion
    }
}
