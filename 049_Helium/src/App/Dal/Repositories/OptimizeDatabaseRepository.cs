/*
 * Runs one-off repair and clean-up passes over a music library database: it removes duplicate
 * genres, labels and ratings, fills missing ratings, dates and links, deletes orphaned rows,
 * recomputes counts and item types, and runs an engine-specific optimize. Most passes follow the
 * same path: read ID sets through readers on a connection from GetConnection, compare them in
 * memory with HashSets or dictionaries, then write the result row by row inside one transaction,
 * in batches of IDs through ChunkExecuteInClause, or as a single set-based statement picked by
 * Connection.DatabaseType. Methods ending in Old do the same work row by row in C#, while their
 * counterparts push it into one SQL statement. The only state shared between passes is the
 * optional Progress sink, and each public pass is self-contained, so the caller decides which
 * passes run and in what order.
 */
using System.Data;
using System.Data.Common;
using Helium.Abstractions.Interfaces;
using Helium.Abstractions.Types;
using Helium.App.Dal.Interfaces;
using Helium.App.Dal.Repositories.Sql;
using Helium.App.Dal.SQL;
using Helium.App.Models;
using Helium.Core.Utils;
using Helium.Dal.Core;
using Helium.Dal.Core.Abstractions.Interfaces;
using Helium.Dal.Core.Exceptions;
using Helium.Dal.Core.Helpers;
using Helium.Dal.Core.Progress;
using Helium.Dal.Core.Repositories.Base;
using Helium.Abstractions.Types;
using IConnection = Helium.Dal.Core.Abstractions.Interfaces.IConnection;

namespace Helium.App.Dal.Repositories;

public class OptimizeDatabaseRepository : RepositoryBase, IOptimizeDatabaseRepository
{
    /// <summary>
    /// Read-only pairing of a genre row's id and name, used only by RemoveDuplicateGenres to keep
    /// the rows in the order the query returned them.
    /// </summary>
    private readonly struct LocalGenreItem
    {
        public string Genre { get; init; }
        public int Id { get; init; }
    }

    public OptimizeDatabaseRepository(IConnection connection, IExtendedLogging extendedLogging,
        IConnectionProps connectionProps,
        IImLog log, IFromGenerator fromGenerator)
        : base(connection, log, extendedLogging, connectionProps, fromGenerator)
    {
    }


    /// <summary>
    /// Optional progress sink; every report goes through ?. so a null value just means no
    /// reporting. Several passes (genres, labels, volumes, orphaned ratings) never report at all.
    /// </summary>
    public IProgress<OptimizeDatabaseProgress>? Progress { get; set; }

    #region Optimize Methods

    /// <summary>
    /// Merges genre rows that share exactly the same name: for each repeated name the first row
    /// read is kept, track links are pointed at it and the other rows are deleted. Example: rows
    /// (3,"Rock"), (7,"Rock"), (9,"Pop") give Rock a count of 2, so links with genre_id 7 move to 3
    /// and genre 7 is deleted, while Pop is left alone. Exceptions are not wrapped here and reach
    /// the caller as they are.
    /// </summary>
    public async Task RemoveDuplicateGenres()
    {
        Log.Info("Optimize:RemoveDuplicateGenres(1)");
        // The whole genre table is buffered first so the reader and its connection are closed
        // before any UPDATE or DELETE runs.
        var currentGenres = new List<LocalGenreItem>();
        var sql = "select genre_id, genrename from tblgenres";
        
        using (var con = GetConnection)
        {
            await using var reader = await ExecuteReaderAsync(sql, con);
            while (await reader.ReadAsync())
            {
                var id = await DbHelpers.GetDbIntAsync(reader, 0, -1);
                var genre = await DbHelpers.GetDbStringAsync(reader, 1);
                currentGenres.Add(new LocalGenreItem()
                {
                    Id = id,
                    Genre = genre
                });
            }
        }

        // The dictionary uses the default string comparer, so matching is ordinal and
        // case-sensitive: "Rock" and "rock" count as two different genres and are never merged.
        var genreCounts = new Dictionary<string, int>();
        foreach (var item in currentGenres)
        {
            if (genreCounts.TryGetValue(item.Genre, out var val))
            {
                genreCounts[item.Genre] = val + 1;
            }
            else
            {
                genreCounts[item.Genre] = 1;
            }
        }

        var listToDupeCheck = new List<string>();
        foreach (var key in genreCounts.Keys)
        {
            // Only names seen more than once go forward; a genre that occurs once needs no
            // remapping.
            if (genreCounts[key] > 1)
            {
                listToDupeCheck.Add(key);
            }
        }
        
        Log.Info("Optimize:RemoveDuplicateGenres(2)");
        var keepList = new List<LocalGenreItem>();
        foreach (var item in listToDupeCheck)
        {
            // The name always exists in currentGenres because it came from its own counts, so this
            // returns the first row in query order; there is no ORDER BY, so which id survives is
            // whatever the database returned first.
            var keep = currentGenres.FirstOrDefault(x => x.Genre.Equals(item));
            keepList.Add(new LocalGenreItem()
            {
                Id = keep.Id,
                Genre = keep.Genre
                
            });
            // Every other row with the same name is a duplicate to fold into the kept id.
            var removeList = currentGenres.Where(x => x.Genre.Equals(item) && x.Id != keep.Id).ToList();
            foreach (var remove in removeList)
            {
                Log.Info($"Remap {remove.Id} to {keep.Id}");
                // Both ids are ints read from the table, formatted straight into the statement;
                // the link rows are moved before the genre row is deleted so no tblgenre_x_detail
                // row is left pointing at a removed genre.
                sql = $"UPDATE tblgenre_x_detail SET genre_id={keep.Id} WHERE genre_id={remove.Id}";
                await ExecuteNonQueryAsync(sql, 10000);
                Log.Info($"Delete genre {remove.Id}");
                // Each statement runs on its own, not inside a transaction, so a failure part way
                // leaves the earlier remaps and deletes in place.
                sql = $"DELETE from tblgenres WHERE genre_id={remove.Id}";
                await ExecuteNonQueryAsync(sql, 10000);
            }
        }
    }

    /// <summary>
    /// Gives every album with a NULL AddedDate the AddedDate of one of its tracks, wrapping any
    /// failure in OptimizeDatabaseException tagged RepairAlbumAddedDates.
    /// </summary>
    public async Task RepairAlbumAddedDate()
    {
        Log.Info("Optimize:RepairAlbumAddedDate(1)");
        Progress?.Report(OptimizeDatabaseProgress.Create(OptimizeDatabaseStep.RepairAlbumAddedDates));

        try
        {
            // DISTINCT is over the whole row, so an album whose tracks carry different dates
            // returns one row per date; albums with no tracks are excluded by the inner join and
            // stay NULL.
            var sql = @"select distinct tblAlbums.album_id, tbldetail.AddedDate , tblalbums.AddedDate
                            from tbldetail
                            inner join tblAlbums on tblAlbums.Album_ID = tbldetail.Album_ID
                            where tblAlbums.AddedDate is null
                            order by tblalbums.album_id
                            ";
            var albums = new Dictionary<int, DateTime>();
            
            using (var con = GetConnection)
            {
                await using var reader = await ExecuteReaderAsync(sql, con);
                while (await reader.ReadAsync())
                {
                    var albumId = await DbHelpers.GetDbIntAsync(reader, 0, -1);
                    var addedDate = DbHelpers.GetDbDateTime(reader, 1);
                    // TryAdd keeps the first date seen per album. Example: album 5 with tracks
                    // dated on two different days yields two rows, and whichever the database
                    // returns first becomes the album's date; the second row is ignored.
                    albums.TryAdd(albumId, addedDate);
                }
            }

            Log.Info("Optimize:RepairAlbumAddedDate(2)");
            // Reading is finished and its connection disposed before this second connection opens
            // the write transaction.
            using (var dbCon = GetConnection)
            {
                using (var trans = DbTransactionHelper.BeginTransactionCompat(dbCon.DatabaseConnection))
                {
                    sql = "UPDATE tblAlbums SET AddedDate=@addedDate WHERE Album_Id=@albumId";
                    foreach (var id in albums.Keys)
                    {
                        var dbParams = new List<DatabaseParameter>()
                        {
                            new("@albumId", id),
                            new("@addedDate", albums[id])
                        };
                        ExecuteNonQueryUsingSpecificCon(sql, dbCon.DatabaseConnection, dbParams, trans,
                            dbCon.DatabaseType == DatabaseTypes.SQLite);
                    }

                    // Commit happens once after all updates; if any update throws, the transaction
                    // is disposed uncommitted and, as with ADO.NET transactions in general, none
                    // of the album dates are saved.
                    trans.Commit();
                }
            }
        }
        catch (Exception ex)
        {
            throw new OptimizeDatabaseException("Error when repairing album added dates.", ex)
            {
                OptimizeDatabaseStep = OptimizeDatabaseStep.RepairAlbumAddedDates
            };
        }
    }

    /// <summary>
    /// Deletes surplus artist ratings so each (artist, user) pair keeps only its lowest
    /// ArtistRating_ID.
    /// </summary>
    public async Task RemoveDuplicateArtistRatings()
    {
        Progress?.Report(OptimizeDatabaseProgress.Create(OptimizeDatabaseStep.RemoveDuplicateArtistRatings));
        Log.Info("Optimize:RemoveDuplicateArtistRatings(1)");

        try
        {
            // The query groups by artist and user but returns only the artist, so an artist
            // duplicated for two users appears twice; the HashSet collapses that to one id.
            var sql = @"
                    SELECT ar.Artist_ID
                    FROM tblArtistRating ar
                    GROUP BY ar.Artist_ID, ar.User_ID
                    HAVING COUNT(*) > 1
                ";

            var duplicateArtistIds = new HashSet<int>();
            using (var con = GetConnection)
            {
                await using var reader = await ExecuteReaderAsync(sql, con);
                while (await reader.ReadAsync())
                {
                    duplicateArtistIds.Add(await DbHelpers.GetDbIntAsync(reader, 0, -1));
                }
            }

            // Returning early avoids building a DELETE with an empty IN list.
            if (duplicateArtistIds.Count == 0)
            {
                return;
            }

            // The NOT IN subquery keeps the MIN id of every pair in the table, and the IN clause
            // limits deletion to the flagged artists. Example: artist 4, user 1 with rows 10 and
            // 12 keeps 10 and deletes 12; ChunkExecuteInClause fills {0} with up to 100 artist ids
            // per statement.
            sql =
                "DELETE FROM tblArtistRating WHERE ArtistRating_ID NOT IN (" +
                "    SELECT MIN(ArtistRating_ID) FROM tblArtistRating " +
                "    GROUP BY Artist_ID, User_ID) " +
                "AND Artist_ID IN ({0})"; 
            await ChunkExecuteInClause(duplicateArtistIds, sql);
            
        }
        catch (Exception ex)
        {
            throw new OptimizeDatabaseException("Error when removing duplicate artist ratings.", ex)
            {
                OptimizeDatabaseStep = OptimizeDatabaseStep.RemoveDuplicateArtistRatings
            };
        }
    }

    /// <summary>
    /// Same pattern as RemoveDuplicateArtistRatings applied to tblAlbumRating: each (album, user)
    /// pair keeps its lowest AlbumRating_ID, and errors are tagged RemoveDuplicateAlbumRatings.
    /// </summary>
    public async Task RemoveDuplicateAlbumRatings()
    {
        Log.Info("Optimize:RemoveDuplicateAlbumRatings(1)");
        Progress?.Report(OptimizeDatabaseProgress.Create(OptimizeDatabaseStep.RemoveDuplicateAlbumRatings));

        try
        {
            var sql = @"
                    SELECT ar.Album_ID
                    FROM tblAlbumRating ar
                    GROUP BY ar.Album_ID, ar.User_ID
                    HAVING COUNT(*) > 1
                ";

            var duplicateAlbumIds = new HashSet<int>();
            using (var con = GetConnection)
            {
                await using var reader = await ExecuteReaderAsync(sql, con);
                while (await reader.ReadAsync())
                {
                    duplicateAlbumIds.Add(await DbHelpers.GetDbIntAsync(reader, 0, -1));
                }
            }

            if (duplicateAlbumIds.Count == 0)
            {
                return;
            }
            
            // {0} is the only placeholder and is filled with a comma list of album ids by
            // ChunkExecuteInClause, so the statement must not contain any other braces.
            sql =
                "DELETE FROM tblAlbumRating WHERE AlbumRating_ID NOT IN (" +
                "    SELECT MIN(AlbumRating_ID) FROM tblAlbumRating " +
                "    GROUP BY Album_ID, User_ID) " +
                "AND Album_ID IN ({0})";
            await ChunkExecuteInClause(duplicateAlbumIds, sql);
        }
        catch (Exception ex)
        {
            throw new OptimizeDatabaseException("Error when removing duplicate album ratings.", ex)
            {
                OptimizeDatabaseStep = OptimizeDatabaseStep.RemoveDuplicateAlbumRatings
            };
        }
    }

    /// <summary>
    /// Runs baseSql once per batch of at most 100 ids by recursing until the set is empty, and
    /// empties the caller's set as it goes, which is why callers that reuse a list pass a copy.
    /// Example: 250 ids give statements of 100, 100 and 50 ids, then a fourth call sees Count 0 and
    /// returns. baseSql goes through string.Format, so it needs exactly one {0} and no other
    /// braces.
    /// </summary>
    private async Task ChunkExecuteInClause(ISet<int> idList, string baseSql)
    {
        if (idList.Count == 0)
        {
            return;
        }
        
        // Take first 100
        var toExecute = idList.Take(100);
        // The batch is materialized before ExceptWith mutates the set; enumerating a lazy Take
        // over the set while it is being changed would throw.
        var listToExecute = toExecute.ToList();
        var sql = string.Join(",", listToExecute);
        var execSql = string.Format(baseSql, sql);
        await ExecuteNonQueryAsync(execSql, 90);
        // Removing exactly the ids just sent guarantees each id is used once and the set shrinks
        // every call, so the recursion ends.
        idList.ExceptWith(listToExecute);
        await ChunkExecuteInClause(idList, baseSql);
    }
    
    
    

    /// <summary>
    /// Makes sure the given user has a tblRating row for every track: tracks the user has no row
    /// for get one inserted with a NULL rating. Example: details {1,2,3} with the user rating only
    /// 2 insert rows for 1 and 3.
    /// </summary>
    public async Task RepairDetailRatings(int userId)
    {
        Log.Info($"Optimize:RepairDetailRatings(1). UID:{userId}");
        Progress?.Report(OptimizeDatabaseProgress.Create(OptimizeDatabaseStep.RepairDetailRatings));
        try
        {
            var sql = "SELECT detail_id FROM tblDetail";
            var allDetailIds = new HashSet<int>();
            var allRatingIds = new HashSet<int>();
            var missingIds = new HashSet<int>();
            
            using (var con = GetConnection)
            {
                // Each reader sits in its own await using block so it is closed before the next
                // query opens a reader on the same connection.
                await using (var reader = await ExecuteReaderAsync(sql, con))
                {
                    while (await reader.ReadAsync())
                    {
                        allDetailIds.Add(await DbHelpers.GetDbIntAsync(reader, 0, -1));
                    }
                }

                sql = "SELECT detail_id FROM tblRating WHERE user_id=@userid";
                var dbParams = new List<DatabaseParameter>()
                {
                    new("@userid", userId)
                };
                await using (var reader = await ExecuteReaderAsync(sql, con, dbParams))
                {
                    while (await reader.ReadAsync())
                    {
                        allRatingIds.Add(await DbHelpers.GetDbIntAsync(reader, 0, -1));
                    }
                }

                // The difference is computed in memory, so both full id lists are held at once; a
                // track already holding a NULL rating for the user counts as present and is not
                // inserted again.
                foreach (var id in allDetailIds)
                {
                    if (!allRatingIds.Contains(id))
                    {
                        missingIds.Add(id);
                    }
                }

                sql = "INSERT INTO tblRating (detail_id, rating, user_id) VALUES(@detailid, NULL, @userid)";
                // The parameter list is built once with a placeholder detail id; only slot 0
                // changes per insert while @userid stays fixed.
                dbParams = new List<DatabaseParameter>(2) { new("@detailid", 0), new("@userid", userId) };
                foreach (var id in missingIds)
                {
                    dbParams[0].Value = id;
                    // Each insert runs on its own, outside any transaction, so an error stops the
                    // loop with earlier inserts already saved.
                    await ExecNonQueryAsync(sql, dbParams);
                }
            }
        }
        catch (Exception ex)
        {
            throw new OptimizeDatabaseException("Error when repairing detail ratings.", ex)
            {
                OptimizeDatabaseStep = OptimizeDatabaseStep.RepairDetailRatings
            };
        }
    }
    
    private async Task<List<int>> InternalGetArtistIdsWithNoRating(int userId)
    {
        var sql = OptimizeSqlRepository.GetArtistIdsWithNoRating(Connection.DatabaseType);
        var dbParams = new List<DatabaseParameter>() { new("@userid", userId) };
        var artistIds = new List<int>();
        
        using (var con = GetConnection)
        {
            await using (var reader = await ExecuteReaderAsync(sql, con, dbParams))
            {
                while (await reader.ReadAsync())
                {
                    artistIds.Add(await DbHelpers.GetDbIntAsync(reader, 0, -1));
                }

                return artistIds;
            }
        }
    }

    /// <summary>
    /// Reads a single rating for one artist on the caller's connection: both branches break after
    /// the first row, so only row one matters. A NULL first column or an empty result both give
    /// null.
    /// </summary>
    private async Task<int?> InternalGetRatingForArtist(int artistId, Connection con)
    {
        var dbParams = new List<DatabaseParameter>() { new("@artistid", artistId) };
        int? rating = null;
        var sql = OptimizeSqlRepository.GetRatingForArtist(Connection.DatabaseType);
        await using (var reader = await ExecuteReaderAsync(sql, con, dbParams))
        {
            while (await reader.ReadAsync())
            {
                if (!await reader.IsDBNullAsync(0))
                {
                    rating = DbHelpers.GetDbNullableInt(reader, 0);
                    break;
                }
                
                rating = null;
                break;
            }

            return rating;
        }
    }
    
    /// <summary>
    /// Inserts one tblArtistRating row per artist id for the user inside a single transaction.
    /// Reads go through con2 so the rating lookups never run on the connection holding the open
    /// insert transaction; a null rating is stored as DBNull, otherwise as the value from
    /// HeliumHelpers.GetAlbumRating. An empty id list commits a transaction with no inserts.
    /// </summary>
    private async Task InternalCalculateAndCreateArtistRatings(List<int> artistIds, int userId)
    {
        var sql = OptimizeSqlRepository.InsertArtistRating(Connection.DatabaseType);
        var dbParams = new List<DatabaseParameter>()
        {
            new("@artistid", 0),
            new("@rating", 0),
            new("@userid", 0),
        };
        
        using (var con = GetConnection)
        using (var con2 = GetConnection)
        {
            using var trans = DbTransactionHelper.BeginTransactionCompat(con.DatabaseConnection);
            foreach (var artistId in artistIds)
            {
                var rating = await InternalGetRatingForArtist(artistId, con2);
                var dbRating = rating == null ? (object)DBNull.Value : HeliumHelpers.GetAlbumRating(rating.Value);
                // All three parameter slots are overwritten every iteration, so the zero
                // placeholders set above are never sent.
                dbParams[0].Value = artistId;
                dbParams[1].Value = dbRating;
                dbParams[2].Value = userId;
                await ExecuteNonQueryUsingSpecificConAsync(sql, con, dbParams, trans);
            }
            trans.Commit();
        }
    }

    /// <summary>
    /// Row-by-row version of RepairArtistRatings: find artists without a rating for the user, then
    /// compute and insert one each. Errors are only logged as a warning and never rethrown.
    /// </summary>
    public async Task RepairArtistRatingsOld(int userId)
    {
        Log.Info($"Optimize:RepairArtistRatings(1). UID: {userId}");
        Progress?.Report(OptimizeDatabaseProgress.Create(OptimizeDatabaseStep.RepairArtistAndAlbumRatings));
        var sql = string.Empty;

        try
        {
            var artistIds = await InternalGetArtistIdsWithNoRating(userId);

            Log.Info("Optimize:RepairArtistRatings(2)");
            await InternalCalculateAndCreateArtistRatings(artistIds, userId);
        }
        catch (Exception ex)
        {
            Log.Warning($"Error in RepairArtistRatings: {ex.Message}.\nSQL:{sql}");
        }
    }
    
    /// <summary>
    /// Adds, in one INSERT ... SELECT, a rating for every artist that has rated tracks for this
    /// user but no artist rating yet, using the rounded average of those track ratings. Errors are
    /// logged as a warning and not rethrown.
    /// </summary>
    public async Task RepairArtistRatings(int userId)
    {
        Log.Info($"Optimize:RepairArtistRatings(1). UID: {userId}");
        Progress?.Report(OptimizeDatabaseProgress.Create(OptimizeDatabaseStep.RepairArtistAndAlbumRatings));

        try
        {
            // SQL Server averages an int column as an int, so the value is cast to FLOAT before
            // AVG to keep the fraction for ROUND; MySQL uses SIGNED because its CAST has no INT
            // target. Example: ratings 3, 4 and 4 average 3.667 and round to 4.
            var roundingCalc = Connection.DatabaseType switch
            {
                DatabaseTypes.SQLServer => "CAST(ROUND(AVG(CAST(r.Rating AS FLOAT)), 0) AS INT)",
                DatabaseTypes.MySQL => "CAST(ROUND(AVG(r.Rating), 0) AS SIGNED)",
                _ => "CAST(ROUND(AVG(r.Rating), 0) AS INT)"
            };

            // AVG ignores NULL ratings, so tracks holding only the NULL rows from
            // RepairDetailRatings still produce an inserted row, but with a NULL rating. Artists
            // without any tblRating row for the user are not touched.
            var sql = $@"
        INSERT INTO tblArtistRating (Artist_ID, Rating, User_ID)
        SELECT
            ad.Artist_ID,
            {roundingCalc},
            @userid
        FROM tblArtist_x_Detail ad
        JOIN tblDetail d ON ad.Detail_ID = d.Detail_ID
        JOIN tblRating r ON d.Detail_ID = r.Detail_ID
        WHERE r.User_ID = @userid
        AND ad.Artist_ID IS NOT NULL
        AND ad.Artist_ID NOT IN (SELECT Artist_ID FROM tblArtistRating WHERE User_ID = @userid)
        GROUP BY ad.Artist_ID";

            var dbParams = new List<DatabaseParameter>
            {
                new("@userid", userId)
            };

            Log.Info("Optimize:RepairArtistRatings(2) - Batch Executing");
            await ExecuteNonQueryUsingSpecificConAsync(sql, GetConnection, dbParams);
        }
        catch (Exception ex)
        {
            Log.Warning($"Error in RepairArtistRatings: {ex.Message}");
        }
    }

    /// <summary>
    /// Row-by-row version of RepairAlbumRatings: gather albums with no rating for the user, average
    /// each album's track ratings on the same connection, then insert all results in one
    /// transaction. Failures are wrapped in OptimizeDatabaseException tagged
    /// RepairArtistAndAlbumRatings.
    /// </summary>
    public async Task RepairAlbumRatingsOld(int userId)
    {
        Log.Info("Optimize:RepairAlbumRatings(1)");
        Progress?.Report(OptimizeDatabaseProgress.Create(OptimizeDatabaseStep.RepairArtistAndAlbumRatings));
        try
        {
            var albumRatings = new Dictionary<int, int?>();
            var sql = "SELECT Album_ID FROM tblalbums WHERE album_id NOT IN (SELECT album_id FROM tblalbumrating WHERE user_id=@userid)";
            var dbParams = new List<DatabaseParameter>
            {
                new("@userid", userId)
            };
            var albumIds = new List<int>();
            using (var con = GetConnection)
            {
                await using (var reader = await ExecuteReaderAsync(sql, con, dbParams))
                {
                    while (await reader.ReadAsync())
                    {
                        albumIds.Add(await DbHelpers.GetDbIntAsync(reader, 0, -1));
                    }
                }

                Log.Info("Optimize:RepairAlbumRatings(2)");
                int? rating = null;
                // AVG without GROUP BY always returns exactly one row, NULL when the album has no
                // rating rows, so the loop below always runs once per album and rating is reset
                // for every id.
                sql = @"
                            SELECT
	                            Avg(tblRating.Rating) AS AvgOfRating
                            FROM(tblDetail
	                            INNER JOIN tblAlbums ON tblDetail.Album_ID = tblAlbums.Album_ID)
	                            INNER JOIN tblRating ON tblDetail.Detail_ID = tblRating.Detail_ID
                            WHERE tblAlbums.Album_ID = @albumid
                        ";
                dbParams = new List<DatabaseParameter>(1)
                {
                    new("@albumid", 0)
                };
                foreach (var id in albumIds)
                {
                    dbParams[0].Value = id;
                    // The reader is declared inside the loop so it is disposed at the end of each
                    // album, before the next query reuses the same connection.
                    await using var reader = await ExecuteReaderAsync(sql, con, dbParams);
                    while (await reader.ReadAsync())
                    {
                        if (!await reader.IsDBNullAsync(0))
                        {
                            rating = DbHelpers.GetDbNullableInt(reader, 0);
                            break;
                        }
                        rating = null;
                        break;
                    }

                    // Albums with a NULL average are kept too; they are inserted with DBNull, so
                    // each listed album ends up with a row.
                    albumRatings[id] = rating;
                }
            }

            Log.Info("Optimize:RepairAlbumRatings(3)");
            sql = "INSERT INTO tblalbumrating (Album_ID, rating, user_id) VALUES (@albumid, @rating, @userid)";
            dbParams = new List<DatabaseParameter>(3)
            {
                new("@albumid", 0),
                new("@rating", 0),
                new("@userid", userId)
            };
            using (var dbCon = GetConnection)
            {
                using (var trans = DbTransactionHelper.BeginTransactionCompat(dbCon.DatabaseConnection))
                {
                    foreach (var id in albumRatings.Keys)
                    {
                        var rating2 = albumRatings[id];
                        // A null average becomes DBNull, otherwise the value passes through
                        // HeliumHelpers.GetAlbumRating before insert.
                        var dbRating = rating2==null ? (object)DBNull.Value : HeliumHelpers.GetAlbumRating(rating2.Value);
                        dbParams[0].Value = id;
                        dbParams[1].Value = dbRating;

                        await ExecuteNonQueryUsingSpecificConAsync(sql, dbCon, dbParams, trans);
                    }

                    trans.Commit();
                }
            }
        }
        catch (Exception ex)
        {
            throw new OptimizeDatabaseException("Error when repairing album ratings.", ex)
            {
                OptimizeDatabaseStep = OptimizeDatabaseStep.RepairArtistAndAlbumRatings
            };
        }
    }
    
    /// <summary>
    /// Set-based album rating fill: one INSERT ... SELECT adds a rounded average of the user's
    /// track ratings for every album that has rated tracks and no rating for that user yet. Errors
    /// are logged as a warning and not rethrown.
    /// </summary>
    public async Task RepairAlbumRatings(int userId)
    {
        Log.Info("Optimize:RepairAlbumRatings(1)");
        Progress?.Report(OptimizeDatabaseProgress.Create(OptimizeDatabaseStep.RepairArtistAndAlbumRatings));

        try
        {
            // The fallback here covers SQL Server and SQLite and casts to FLOAT before AVG so
            // integer averaging cannot drop the fraction; PostgreSQL averages to a fractional type
            // already and MySQL needs SIGNED as its integer cast target.
            var roundingCalc = Connection.DatabaseType switch
            {
                DatabaseTypes.PostgreSQL => "CAST(ROUND(AVG(r.Rating), 0) AS INT)",
                DatabaseTypes.MySQL => "CAST(ROUND(AVG(r.Rating), 0) AS SIGNED)",
                _ => "CAST(ROUND(AVG(CAST(r.Rating AS FLOAT)), 0) AS INT)"
            };

            // Albums are reached only through tblDetail joined to the user's tblRating rows, so an
            // album with no rated tracks for this user gets no row.
            var sql = $@"
            INSERT INTO tblAlbumRating (Album_ID, Rating, User_ID)
            SELECT
                d.Album_ID,
                {roundingCalc},
                @userid
            FROM tblDetail d
            JOIN tblRating r ON d.Detail_ID = r.Detail_ID
            WHERE r.User_ID = @userid
            AND d.Album_ID NOT IN (SELECT Album_ID FROM tblAlbumRating WHERE User_ID = @userid)
            GROUP BY d.Album_ID";

            var dbParams = new List<DatabaseParameter>
            {
                new("@userid", userId)
            };

            Log.Info("Optimize:RepairAlbumRatings(2) - Batch Executing");
            await ExecuteNonQueryUsingSpecificConAsync(sql, GetConnection, dbParams);
        }
        catch (Exception ex)
        {
            Log.Warning($"Error in RepairAlbumRatings: {ex.Message}");
        }
    }

    /// <summary>
    /// Row-by-row version of UpdateArtistTotalTracksCount: one COUNT query and one UPDATE per
    /// artist, outside any transaction, tagged UpdateArtistTotalCount on failure.
    /// </summary>
    public async Task UpdateArtistTotalTracksCountOld()
    {
        Log.Info("Optimize:UpdateArtistTotalTracksCount(1)");
        Progress?.Report(OptimizeDatabaseProgress.Create(OptimizeDatabaseStep.UpdateArtistTotalCount));

        try
        {
            var artistIds = new List<int>();
            var sql = "SELECT artist_id FROM tblartists";
            using (var con = GetConnection)
            {
                await using var reader = await ExecuteReaderAsync(sql, con);
                while (await reader.ReadAsync())
                {
                    artistIds.Add(await DbHelpers.GetDbIntAsync(reader, 0, -1));
                }
            }

            Log.Info("Optimize:UpdateArtistTotalTracksCount(2)");
            var dbParams = new List<DatabaseParameter>
            {
                new("@artistid", 0),
                new("@count", 0)
            };
            sql = "SELECT COUNT(detail_id) FROM tblartist_x_detail WHERE artist_id=@artistid";
            foreach (var id in artistIds)
            {
                dbParams[0].Value = id;
                // The same parameter list feeds both the count query and the update; slot 1
                // receives the count just read before the UPDATE runs.
                var count = await ExecuteScalarAsIntAsync(sql, dbParams, 0);
                dbParams[1].Value = count;
                await ExecNonQueryAsync("UPDATE tblartists SET totalitems=@count WHERE artist_id=@artistid", dbParams);
            }
        }
        catch (Exception ex)
        {
            throw new OptimizeDatabaseException("Error when updating artist total count.", ex)
            {
                OptimizeDatabaseStep = OptimizeDatabaseStep.UpdateArtistTotalCount
            };
        }
    }
    
    /// <summary>
    /// Sets totalitems on every artist to the number of its tblArtist_x_Detail rows in one
    /// statement, tagged UpdateArtistTotalCount on failure.
    /// </summary>
    public async Task UpdateArtistTotalTracksCount()
    {
        Log.Info("Optimize:UpdateArtistTotalTracksCount(1)");
        Progress?.Report(OptimizeDatabaseProgress.Create(OptimizeDatabaseStep.UpdateArtistTotalCount));

        try
        {
            string sql;

            if (Connection.DatabaseType == DatabaseTypes.MySQL)
            {
                // MySQL form: counts are grouped once and LEFT JOINed, and COALESCE turns the
                // missing count of an artist with no links into 0. Example: artist 8 with three
                // link rows gets 3, artist 9 with none gets 0.
                sql = @"
                    UPDATE tblArtists a
                    LEFT JOIN (
                        SELECT artist_id, COUNT(detail_id) as item_count
                        FROM tblArtist_x_Detail
                        GROUP BY artist_id
                    ) c ON a.artist_id = c.artist_id
                    SET a.totalitems = COALESCE(c.item_count, 0);
                ";
            }
            else
            {
                // Correlated subquery form for the other engines; COUNT over no rows returns 0, so
                // unlinked artists also get 0 without a COALESCE.
                sql = @"
                    UPDATE tblArtists
                    SET totalitems = (
                        SELECT COUNT(d.detail_id)
                        FROM tblArtist_x_Detail d
                        WHERE d.artist_id = tblArtists.artist_id
                    );
                ";
            }

            Log.Info("Optimize:UpdateArtistTotalTracksCount(2) - Executing Batch Update");
            await ExecuteNonQueryAsync(sql, 360);
        }
        catch (Exception ex)
        {
            throw new OptimizeDatabaseException("Error when updating artist total count.", ex)
            {
                OptimizeDatabaseStep = OptimizeDatabaseStep.UpdateArtistTotalCount
            };
        }
    }
    

    /// <summary>
    /// Copies current_track into parentcurrenttrack only where it is still NULL, so rerunning
    /// leaves rows already set unchanged.
    /// </summary>
    public async Task UpdateParentCurrentTrack()
    {
        Log.Info("Optimize:UpdateParentCurrentTrack(1)");
        Progress?.Report(OptimizeDatabaseProgress.Create(OptimizeDatabaseStep.UpdateParentCurrentTrack));

        try
        {
            await ExecuteNonQueryAsync("UPDATE tbldetail SET parentcurrenttrack = current_track WHERE ParentCurrentTrack IS NULL", 90);
        }
        catch (Exception ex)
        {
            throw new OptimizeDatabaseException("Error when updating parent tracks.", ex)
            {
                OptimizeDatabaseStep = OptimizeDatabaseStep.UpdateParentCurrentTrack
            };
        }
    }

    /// <summary>
    /// Row-by-row version of RecalcAlbumItemTypes: reads every album id and hands the set to
    /// UpdateItemTypesForAlbums.
    /// </summary>
    public async Task RecalcAlbumItemTypesOld()
    {
        Log.Info("Optimize:RecalcAlbumItemTypes(1)");
        Progress?.Report(OptimizeDatabaseProgress.Create(OptimizeDatabaseStep.RecalculateAlbumItemTypes));

        try
        {
            var sql = "SELECT Album_ID FROM tblAlbums";
            var albumIds = new HashSet<int>();
            using (var con = GetConnection)
            {
                await using var reader = await ExecuteReaderAsync(sql, con);
                while (await reader.ReadAsync())
                {
                    albumIds.Add(await DbHelpers.GetDbIntAsync(reader, 0, -1));
                }
            }

            Log.Info("Optimize:RecalcAlbumItemTypes(2)");
            await UpdateItemTypesForAlbums(albumIds);
        }
        catch (Exception ex)
        {
            throw new OptimizeDatabaseException("Error when recalculating album item types.", ex)
            {
                OptimizeDatabaseStep = OptimizeDatabaseStep.RecalculateAlbumItemTypes
            };
        }
    }

    /// <summary>
    /// Computes every album's item type first, then writes them all through one reused command
    /// inside a single transaction. The two loops pair values by position: albumItemTypes[i] was
    /// filled while enumerating the same unmodified HashSet, so ElementAt(i) returns the matching
    /// album id.
    /// </summary>
    private async Task UpdateItemTypesForAlbums(HashSet<int> albumIds)
    {
        var albumItemTypes = new List<int>(albumIds.Count);
        foreach (var id in albumIds)
        {
            albumItemTypes.Add(await GetItemTypeForAlbumAsync(id));
        }

        using var con = GetConnection;
        if (Connection.DatabaseType == DatabaseTypes.SQLite)
        {
            // For SQLite the busy timeout is set to 5000 ms on this connection so the writes wait
            // for a lock instead of failing at once.
            await ExecuteNonQueryUsingSpecificConAsync("PRAGMA busy_timeout = 5000", con);
        }
        using var trans = DbTransactionHelper.BeginTransactionCompat(con.DatabaseConnection);
        var dbParams = new List<DatabaseParameter>
        {
            new("@itemtype", 0),
            new("@albumid", 0)
        };
        // The command is created once with the transaction attached; each iteration only refreshes
        // its parameter values through ParameterHelper before executing.
        await using var cmd = await GetDbCommandAsync("UPDATE tblAlbums SET itemtype=@itemtype WHERE Album_ID=@albumid", con, dbParams, trans);
        
        for (var i = 0; i < albumIds.Count; i++)
        {
            dbParams[0].Value = albumItemTypes[i];
            dbParams[1].Value = albumIds.ElementAt(i);
            ParameterHelper.UpdateCommandParameters(dbParams, cmd, con.DatabaseType);
            await cmd.ExecuteNonQueryAsync();
        }

        trans.Commit();
    }
    
    /// <summary>
    /// Recomputes every album's ItemType in one statement from its top-level tracks
    /// (parent_detail_id IS NULL): albums whose tracks all share one type take that type, mixed
    /// albums get VariousType. Example: tracks typed 1, 1, 1 give 1; tracks typed 1 and 2 give 255.
    /// COUNT(DISTINCT) skips NULL types, so 1 and NULL still give 1.
    /// </summary>
    public async Task RecalcAlbumItemTypes()
    {
        Log.Info("Optimize:RecalcAlbumItemTypes(1)");
        Progress?.Report(OptimizeDatabaseProgress.Create(OptimizeDatabaseStep.RecalculateAlbumItemTypes));

        try
        {
            const int VariousType = 255;

            string sql;

            // Logic: Find Max(itemtype) where Count(Distinct itemtype) = 1. Otherwise 255.
            switch (Connection.DatabaseType)
            {
                // The inner join to the grouped subquery means albums without any top-level track
                // are left unchanged.
                case DatabaseTypes.SQLServer:
                    sql = $@"
                    UPDATE tblAlbums 
                    SET ItemType = calc.NewType
                    FROM tblAlbums a
                    INNER JOIN (
                        SELECT Album_ID, 
                               CASE 
                                 WHEN COUNT(DISTINCT itemtype) = 1 THEN MAX(itemtype) 
                                 ELSE {VariousType} 
                               END as NewType
                        FROM tblDetail
                        WHERE parent_detail_id IS NULL
                        GROUP BY Album_ID
                    ) calc ON a.Album_ID = calc.Album_ID";
                    break;

                case DatabaseTypes.MySQL:
                    sql = $@"
                    UPDATE tblAlbums a
                    JOIN (
                        SELECT Album_ID, 
                               CASE 
                                 WHEN COUNT(DISTINCT itemtype) = 1 THEN MAX(itemtype) 
                                 ELSE {VariousType} 
                               END as NewType
                        FROM tblDetail
                        WHERE parent_detail_id IS NULL
                        GROUP BY Album_ID
                    ) calc ON a.Album_ID = calc.Album_ID
                    SET a.ItemType = calc.NewType";
                    break;

                case DatabaseTypes.PostgreSQL:
                    sql = $@"
                    UPDATE tblAlbums
                    SET ItemType = calc.NewType
                    FROM (
                        SELECT Album_ID, 
                               CASE 
                                 WHEN COUNT(DISTINCT itemtype) = 1 THEN MAX(itemtype) 
                                 ELSE {VariousType} 
                               END as NewType
                        FROM tblDetail
                        WHERE parent_detail_id IS NULL
                        GROUP BY Album_ID
                    ) calc
                    WHERE tblAlbums.Album_ID = calc.Album_ID";
                    break;

                // The EXISTS filter matters here: without it an album with no top-level tracks
                // would still get one aggregate row with COUNT(DISTINCT) = 0 and be set to 255.
                default: // SQLite
                    // Filtering on parent_detail_id IS NULL keeps SQLite in line with SQL Server/MySQL/Postgres.
                    sql = $@"
                    UPDATE tblAlbums
                    SET ItemType = (
                        SELECT 
                            CASE 
                                WHEN COUNT(DISTINCT itemtype) = 1 THEN MAX(itemtype) 
                                ELSE {VariousType} 
                            END
                        FROM tblDetail
                        WHERE tblDetail.Album_ID = tblAlbums.Album_ID 
                          AND parent_detail_id IS NULL
                    )
                    WHERE EXISTS (
                        SELECT 1 FROM tblDetail 
                        WHERE tblDetail.Album_ID = tblAlbums.Album_ID 
                          AND parent_detail_id IS NULL
                    )";
                    break;
            }

            Log.Info("Optimize:RecalcAlbumItemTypes(2) - Batch Executing");
            await ExecuteNonQueryAsync(sql, 360);
        }
        catch (Exception ex)
        {
            throw new OptimizeDatabaseException("Error when recalculating album item types.", ex)
            {
                OptimizeDatabaseStep = OptimizeDatabaseStep.RecalculateAlbumItemTypes
            };
        }
    }


    /// <summary>
    /// Deletes tblRating rows whose detail_id no longer exists in tbldetail. Example: details {1,2}
    /// and ratings on {1,2,5} delete the rows for 5. Unlike most passes, failures are not wrapped
    /// and propagate as they are.
    /// </summary>
    public async Task RemoveOrphanedRatings()
    {
        Log.Info("Optimize:RemoveOrphanedRatings(1)");
        Progress?.Report(OptimizeDatabaseProgress.Create(OptimizeDatabaseStep.RemoveOrphanedRatings));

        var allDetailIds = new HashSet<int>();
        var sql = "SELECT detail_id FROM tbldetail";
        using (var con = GetConnection)
        {
            await using var reader = await ExecuteReaderAsync(sql, con);
            while (await reader.ReadAsync())
            {
                allDetailIds.Add(await DbHelpers.GetDbIntAsync(reader, 0, -1));
            }
        }
            
        Log.Info("Optimize:RemoveOrphanedRatings(2)");
        var allDetailIdsRating = new HashSet<int>();
        sql = "SELECT detail_id FROM tblRating";
        using (var con = GetConnection)
        {
            await using var reader = await ExecuteReaderAsync(sql, con);
            while (await reader.ReadAsync())
            {
                allDetailIdsRating.Add(await DbHelpers.GetDbIntAsync(reader, 0, -1));
            }
        }
            
        Log.Info("Optimize:RemoveOrphanedRatings(3)");
        var missingDetailIds = new HashSet<int>();
        // Ratings are iterated rather than details, because the goal is rating ids that have no
        // matching detail.
        foreach (var id in allDetailIdsRating)
        {
            if (!allDetailIds.Contains(id))
            {
                missingDetailIds.Add(id);
            }
        }

        Log.Info("Optimize:RemoveOrphanedRatings(4)");
        sql = "DELETE FROM tblRating WHERE detail_id=@detailid";
        var dbParams = new List<DatabaseParameter>
        {
            new("@detailid", 0)
        };
        using (var con = GetConnection)
        {
            // All deletes share one transaction, so either every orphan is removed or, on a
            // failure, none are.
            using var trans = DbTransactionHelper.BeginTransactionCompat(con.DatabaseConnection);
            foreach (var id in missingDetailIds)
            {
                dbParams[0].Value = id;
                await ExecuteNonQueryUsingSpecificConAsync(sql, con, dbParams, trans);
            }

            trans.Commit();
        }
            
        Log.Info("Optimize:RemoveOrphanedRatings(5)");
    }

    /// <summary>
    /// Deletes tblalbumrating rows whose album_id is not in tblalbums, in one transaction, tagged
    /// RemoveOrphanedAlbumRatings on failure.
    /// </summary>
    public async Task RemoveOrphanedAlbumRatings()
    {
        Log.Info("Optimize:RemoveOrphanedAlbumRatings(1)");
        Progress?.Report(OptimizeDatabaseProgress.Create(OptimizeDatabaseStep.RemoveOrphanedAlbumRatings));

        try
        {
            var albumAlbumIds = new HashSet<int>();
            var sql = "SELECT album_id FROM tblalbums";
            using (var con = GetConnection)
            {
                await using (var reader = await ExecuteReaderAsync(sql, con))
                {
                    while (await reader.ReadAsync())
                    {
                        albumAlbumIds.Add(await DbHelpers.GetDbIntAsync(reader, 0, -1));
                    }
                }
            }
                
            Log.Info("Optimize:RepairAlbumRatings(2)");
            var ratingAlbumIds = new HashSet<int>();
            sql = "SELECT album_id FROM tblalbumrating";
            using (var con = GetConnection)
            {
                await using (var reader = await ExecuteReaderAsync(sql, con))
                {
                    while (await reader.ReadAsync())
                    {
                        ratingAlbumIds.Add(await DbHelpers.GetDbIntAsync(reader, 0, -1));
                    }
                }
            }

            // The set filled here holds album ids from tblalbumrating that have no album row.
            var missingDetailIds = new HashSet<int>();
            foreach (var id in ratingAlbumIds)
            {
                if (!albumAlbumIds.Contains(id))
                {
                    missingDetailIds.Add(id);
                }
            }

            Log.Info("Optimize:RepairAlbumRatings(3)");
            sql = "DELETE FROM tblalbumrating WHERE album_id=@albumid";
            var dbParams = new List<DatabaseParameter>
            {
                new("@albumid", 0)
            };
            using (var dbCon = GetConnection)
            {
                using (var trans = DbTransactionHelper.BeginTransactionCompat(dbCon.DatabaseConnection))
                {
                    foreach (var id in missingDetailIds)
                    {
                        dbParams[0].Value = id;
                        await ExecuteNonQueryUsingSpecificConAsync(sql, dbCon, dbParams, trans);
                    }

                    trans.Commit();
                }
            }
        }
        catch (Exception ex)
        {
            throw new OptimizeDatabaseException("Error when removing orphaned album ratings.", ex)
            {
                OptimizeDatabaseStep = OptimizeDatabaseStep.RemoveOrphanedAlbumRatings
            };
        }
    }

    /// <summary>
    /// Links tracks that have no tblLabels_x_Detail row to an existing label whose name matches the
    /// track's Publisher in the tracks cache, compared in lower case. Example: a track with
    /// Publisher "Warp" is linked to the label stored as "warp" or "WARP". Tracks missing from the
    /// cache or without a matching label stay unlinked.
    /// </summary>
    public async Task RepairUnlinkedLabels(IHeliumTracksCache tracksCache)
    {
        Log.Info("Optimize:RepairUnlinkedLabels(1)");
        var allDetailIds = new HashSet<int>();
        var sql = "select detail_id from tbldetail";
            
        using (var con = GetConnection)
        {
            await using (var reader = await ExecuteReaderAsync(sql, con))
            {
                while (await reader.ReadAsync())
                {
                    allDetailIds.Add(await DbHelpers.GetDbIntAsync(reader, 0, -1));
                }
            }
        }
            
        Log.Info("Optimize:RepairUnlinkedLabels(2)");
        var allLabelDetailIds = new HashSet<int>();
        sql = "select detail_id from tblLabels_x_Detail";
        using (var con = GetConnection)
        {
            await using (var reader = await ExecuteReaderAsync(sql, con))
            {
                while (await reader.ReadAsync())
                {
                    allLabelDetailIds.Add(await DbHelpers.GetDbIntAsync(reader, 0, -1));
                }
            }
        }
                
        var missingDetailIds = new HashSet<int>();
        foreach (var detailId in allDetailIds)
        {
            if (!allLabelDetailIds.Contains(detailId))
            {
                missingDetailIds.Add(detailId);
            }
        }

        // Returning early skips loading labels and opening a transaction when every track already
        // has a label.
        if (missingDetailIds.Count == 0)
        {
            return;
        }
                
        Log.Info("Optimize:RepairUnlinkedLabels(3)");
        var labels = new Dictionary<string, int>();
        using (var dbCon = GetConnection)
        {
            sql = "select label_id, labelname from tblLabels";
                
            await using (var reader = await ExecuteReaderAsync(sql, dbCon))
            {
                while (await reader.ReadAsync())
                {
                    var labelId = await DbHelpers.GetDbIntAsync(reader, 0, -1);
                    var labelName = (await DbHelpers.GetDbStringAsync(reader, 1)).ToLowerInvariant();
                    // Keys are lowercased with the invariant culture; when two labels lower to the
                    // same name, the later row overwrites the earlier, so the last id read wins.
                    labels[labelName] = labelId;
                }
            }
        }
            
        var detailLabelIdMapper = new Dictionary<int, int>();
        foreach (var missing in missingDetailIds)
        {
            var trackRes = tracksCache.GetById(missing);
            if (trackRes is not null)
            {
                // A null Publisher becomes an empty string, which can only match a label whose
                // name is empty.
                var lowerLabel = trackRes.Publisher == null  ? string.Empty : trackRes.Publisher.ToLowerInvariant(); 
                if (labels.TryGetValue(lowerLabel, out var labelId))
                {
                    detailLabelIdMapper[missing] = labelId;
                }
            }
        }
            
        Log.Info("Optimize:RepairUnlinkedLabels(4)");
        sql = "insert into tblLabels_x_Detail (label_id, detail_id) VALUES (@labelid,@detailid)";
        var dbParams = new List<DatabaseParameter>
        {
            new("@labelid", 0),
            new("@detailid", 0)
        };
        using (var dbCon = GetConnection)
        {
            using (var dbTrans = DbTransactionHelper.BeginTransactionCompat(dbCon.DatabaseConnection))
            {
                foreach (var detailId in detailLabelIdMapper.Keys)
                {
                    dbParams[0].Value = detailLabelIdMapper[detailId];
                    dbParams[1].Value = detailId;
                    await ExecuteNonQueryUsingSpecificConAsync(sql, dbCon, dbParams, dbTrans);
                }

                dbTrans.Commit();
            }
        }
    }

    /// <summary>
    /// Deletes every tbllabels row that no tblLabels_x_Detail row references, in one transaction;
    /// it returns early when all labels are in use.
    /// </summary>
    public async Task RepairUnlinkedLabelsFromLabelTable(IHeliumTracksCache tracksCache)
    {
        Log.Info("Optimize:RepairUnlinkedLabelsFromLabelTable(1)");
        var allLabelIds = new HashSet<int>();
        var sql = "select label_id from tbllabels";
        using (var con = GetConnection)
        {
            await using (var reader = await ExecuteReaderAsync(sql, con))
            {
                while (await reader.ReadAsync())
                {
                    allLabelIds.Add(await DbHelpers.GetDbIntAsync(reader, 0, -1));
                }
            }
        }

        Log.Info("Optimize:RepairUnlinkedLabelsFromLabelTable(2)");
        var allLabelDetailLabelIds = new HashSet<int>();
        sql = "select label_id from tblLabels_x_Detail";
        using (var con = GetConnection)
        {
            await using (var reader = await ExecuteReaderAsync(sql, con))
            {
                while (await reader.ReadAsync())
                {
                    allLabelDetailLabelIds.Add(await DbHelpers.GetDbIntAsync(reader, 0, -1));
                }
            }
        }
        
        var missingLabelIds = new HashSet<int>();
        foreach (var labelId in allLabelIds)
        {
            if (!allLabelDetailLabelIds.Contains(labelId))
            {
                missingLabelIds.Add(labelId);
            }
        }
        
        if (missingLabelIds.Count == 0)
        {
            return;
        }
        
        Log.Info("Optimize:RepairUnlinkedLabelsFromLabelTable(3)");
        sql = "delete from tbllabels where label_id=@labelid";
        var dbParams = new List<DatabaseParameter>
        {
            new("@labelid", 0)
        };
        using (var dbCon = GetConnection)
        {
            using (var dbTrans = DbTransactionHelper.BeginTransactionCompat(dbCon.DatabaseConnection))
            {
                foreach (var labelId in missingLabelIds)
                {
                    dbParams[0].Value = labelId;
                    await ExecuteNonQueryUsingSpecificConAsync(sql, dbCon, dbParams, dbTrans);
                }

                dbTrans.Commit();
            }
        }
    }
    
    /// <summary>
    /// Per-label result of the join in RemoveDuplicateLabels: Count is the number of link rows
    /// pointing at label Id.
    /// </summary>
    public struct LabelHolder
    {
        public int Count;
        public string Name;
        public int Id;
    }

    /// <summary>
    /// Merges labels whose names differ only by case: for each name, the matching label with the
    /// most track links is kept, the others' links are moved to it and their label rows deleted,
    /// all in one transaction. Example: "Warp" (id 3, 40 links) and "WARP" (id 9, 2 links) keep 3,
    /// move id 9's links to 3 and delete label 9.
    /// </summary>
    public async Task RemoveDuplicateLabels()
    {
        Log.Info("Optimize:RemoveDuplicateLabels(1)");
        Log.Info("Optimize:RemoveDuplicateLabels(2)");
        var sql = "SELECT count(label_id), labelname FROM tbllabels GROUP BY labelname";
        var labelHolder = new List<string>();
        
        using (var con = GetConnection)                
        {            
            await using (var reader = await ExecuteReaderAsync(sql, con))
            {                
                while (await reader.ReadAsync())                
                {                    
                    var count = await DbHelpers.GetDbIntAsync(reader, 0, -1);
                    var name = await DbHelpers.GetDbStringAsync(reader, 1);
                    // Every group returned has at least one row, so this collects each distinct
                    // name as the database groups it.
                    if (count > 0)
                    {
                        labelHolder.Add(name);
                    }
                }            
            }        
        }
                
        Log.Info("Optimize:RemoveDuplicateLabels(3)");
        // The inner join leaves out labels with no links, so only linked labels take part in the
        // merge.
        sql = "select count(tbllabels_x_detail.detail_id), tbllabels.label_id, tbllabels.labelname from tbllabels inner join tbllabels_x_detail on tbllabels_x_detail.label_id = tbllabels.label_id group by tbllabels.label_id, tbllabels.labelname";
        var localLabelHolder = new List<LabelHolder>();
        
        using (var con = GetConnection)                
        {            
            await using (var reader = await ExecuteReaderAsync(sql, con))
            {                
                while (await reader.ReadAsync())                
                {                    
                    var count = await DbHelpers.GetDbIntAsync(reader, 0, -1);
                    var id = await DbHelpers.GetDbIntAsync(reader, 1, -1);
                    var name = await DbHelpers.GetDbStringAsync(reader, 2);
                    localLabelHolder.Add(new LabelHolder()
                    {
                        Count = count,
                        Name = name,
                        Id = id
                    });
                }            
            }        
        }
        
        Log.Info("Optimize:RemoveDuplicateLabels(4)");
        // Sorting by descending link count makes dupes.First() below the most-linked label in each
        // group.
        localLabelHolder = localLabelHolder.OrderByDescending(x=>x.Count).ToList();
        sql = "update tbllabels_x_detail set label_id=@labelid where label_id=@dupeid";
        
        

        var dbParams = new List<DatabaseParameter>()
        {
            new("@labelid",0),
            new("@dupeid", 0)
        };
        using var dbCon = GetConnection;
        using var dbTrans = DbTransactionHelper.BeginTransactionCompat(dbCon.DatabaseConnection);
        foreach (var label in labelHolder)
        {
            // Names are compared with CurrentCultureIgnoreCase, so one group collects every casing
            // of the same name.
            var dupes = localLabelHolder.Where(x => x.Name.Equals(label,StringComparison.CurrentCultureIgnoreCase)).ToList();
            // A name matching at most one linked label has nothing to merge.
            if (dupes.Count <= 1)
            {
                continue;
            }
            var labelId = dupes.First().Id;
            
            foreach (var dupe in dupes)
            {
                if (dupe.Id == labelId)
                {
                    continue;
                }
                // Both statements share the parameter list: the UPDATE uses @labelid and @dupeid,
                // and the DELETE uses @dupeid to remove the label it just emptied.
                dbParams[0].Value = labelId;
                dbParams[1].Value = dupe.Id;
                await ExecuteNonQueryUsingSpecificConAsync(sql, dbCon, dbParams, dbTrans);
                await ExecuteNonQueryUsingSpecificConAsync("delete from tbllabels where label_id=@dupeid", dbCon, dbParams, dbTrans);
            }
        }
        
        // The connection and transaction are method-scoped using declarations; if anything throws
        // before this commit, the transaction is disposed uncommitted and no merge is kept.
        dbTrans.Commit();
    }

    /// <summary>
    /// Deletes orphaned artists with the statement from HousekeepSqlConstants, then clears isnew on
    /// every artist. The second step runs only if the first succeeded, and both failures are tagged
    /// RemoveOrphanedArtists.
    /// </summary>
    public async Task RemoveOrphanedArtists()
    {
        Log.Info("Optimize:RemoveOrphanedArtists(1)");
        Progress?.Report(OptimizeDatabaseProgress.Create(OptimizeDatabaseStep.RemoveOrphanedArtists));

        try
        {
            var sql = HousekeepSqlConstants.RemoveOrphanedArtists();
            await ExecuteNonQueryAsync(sql, 360);
        }
        catch (Exception ex)
        {
            throw new OptimizeDatabaseException("Error when removing orphaned artists.", ex)
            {
                OptimizeDatabaseStep = OptimizeDatabaseStep.RemoveOrphanedArtists
            };
        }

        Log.Info("Optimize:RemoveOrphanedArtists(2)");
        try
        {
            await ExecuteNonQueryAsync("UPDATE tblartists SET isnew=0", 90);
        }
        catch (Exception ex)
        {
            throw new OptimizeDatabaseException("Error when clearing new artists.", ex)
            {
                OptimizeDatabaseStep = OptimizeDatabaseStep.RemoveOrphanedArtists
            };
        }
    }

    /// <summary>
    /// Deletes artists found by the HousekeepSqlConstants query that are referenced in neither
    /// column of tblArtistRelations, clearing link tables before tblArtists itself.
    /// </summary>
    public async Task RemoveArtistsWithoutTracks()
    {
        var sql = HousekeepSqlConstants.ArtistsWithoutTracks();
        var artistList = GetIdListByQueryAsHashSet(sql);
        if (artistList == null || artistList.Count == 0)
        {
            return;
        }
        
        // FilterArtistsInRelation needs a non-empty set, which the guard above ensures; an empty
        // set after filtering returns too.
        artistList = FilterArtistsInRelation(artistList);
        if (artistList.Count == 0)
        {
            return;
        }

        sql = HousekeepSqlConstants.DeleteArtistsFromTable("tblArtists_x_Album", "Artist_ID");
        // Each call gets a new HashSet because ChunkExecuteInClause empties the set it receives;
        // passing artistList itself would leave nothing for the later deletes.
        await ChunkExecuteInClause(new HashSet<int>(artistList), sql);
        
        sql = HousekeepSqlConstants.DeleteArtistsFromTable("tblArtist_x_Detail", "Artist_ID");
        await ChunkExecuteInClause(new HashSet<int>(artistList), sql);
        
        sql = HousekeepSqlConstants.DeleteArtistsFromTable("tblArtistRelations", "Artist_ID");
        await ChunkExecuteInClause(new HashSet<int>(artistList), sql);
        
        sql = HousekeepSqlConstants.DeleteArtistsFromTable("tblArtistRelations", "RelatedArtist_ID");
        await ChunkExecuteInClause(new HashSet<int>(artistList), sql);
        
        // tblArtists is cleared last, after every table holding Artist_ID references to these
        // artists.
        sql = HousekeepSqlConstants.DeleteArtistsFromTable("tblArtists", "Artist_ID");
        await ChunkExecuteInClause(new HashSet<int>(artistList), sql);
    }

    /// <summary>
    /// Removes from the given set, in place, every artist id that appears as Artist_ID or
    /// RelatedArtist_ID in tblArtistRelations, and returns the same set. All ids go into one IN
    /// list without batching, so the set must not be empty or the SQL would contain IN ().
    /// </summary>
    public HashSet<int> FilterArtistsInRelation(HashSet<int> artistList)
    {
        var sql = string.Join(",", artistList);
        var sqlArtist = @"SELECT Artist_ID
                        FROM tblArtistRelations
                        WHERE Artist_ID IN (" + sql + @")
                    ";
        var idsFound1 = GetIdListByQueryAsHashSet(sqlArtist);
        
        sqlArtist = @"SELECT RelatedArtist_ID
                        FROM tblArtistRelations
                        WHERE RelatedArtist_ID IN (" + sql + @")
                    ";
        var idsFound2 = GetIdListByQueryAsHashSet(sqlArtist);
        
        artistList.ExceptWith(idsFound1);
        artistList.ExceptWith(idsFound2);
        return artistList;
    }

    /// <summary>
    /// Runs the engine-specific optimize for the connection's database type; any type not listed in
    /// the switch does nothing.
    /// </summary>
    public async Task OptimizeDatabase()
    {
        Log.Info("Optimize:OptimizeDatabase(1)");
        switch (Connection.DatabaseType)
        {
            case DatabaseTypes.SQLServer:
                await OptimizeSqlServerDatabase();
                break;
            case DatabaseTypes.MySQL:
                await OptimizeMySqlDatabase();
                break;
            case DatabaseTypes.SQLite:
                await OptimizeSqLiteDatabase();
                break;
            case DatabaseTypes.PostgreSQL:
                await OptimizePostgreDatabase();
                break;
        }
    }

    /// <summary>
    /// Row-by-row version of OptimizeOptionMissingArtistPictures: clears the picture path of each
    /// artist whose file is missing or lies outside ArtistImageFolder, one UPDATE per artist in one
    /// transaction.
    /// </summary>
    public async Task OptimizeOptionMissingArtistPicturesOld(IGeneralSettings generalSettings)
    {
        var sql = "select artist_id, artistpicturepath from tblartists where artistpicturepath is not null";

        var artists = new Dictionary<int, string>(); // id, artistpicturepath
        using (var con = GetConnection)
        {
            await using (var reader = await ExecuteReaderAsync(sql, con))
            {
                while (await reader.ReadAsync())
                {
                    var id = await DbHelpers.GetDbIntAsync(reader, 0, -1);
                    var picPath = await DbHelpers.GetDbStringAsync(reader, 1);
                    artists[id] = picPath;
                }
            }
        }

        sql = "update tblartists set artistpicturepath = null where artist_id=@artistid";
        var dbParams = new List<DatabaseParameter>()
        {
            new("artistid",0)
        };
        using (var dbCon = GetConnection)
        {
            using (var trans = DbTransactionHelper.BeginTransactionCompat(dbCon.DatabaseConnection))
            {
                foreach (var id in artists.Keys)
                {
                    var path = artists[id];
                    if (path == null) continue;

                    var exists = File.Exists(path);
                    // The folder test is a case-insensitive prefix match on the stored path; only
                    // a file that both exists and starts with the folder keeps its path.
                    var isInCacheFolder = path.StartsWith(generalSettings.ArtistImageFolder,StringComparison.CurrentCultureIgnoreCase);
                    if (exists && isInCacheFolder)
                    {
                        continue;
                    }
                        
                    dbParams[0].Value = id;
                    await ExecuteNonQueryUsingSpecificConAsync(sql, dbCon, dbParams, trans);
                }

                trans.Commit();
            }
        }
    }
    
    /// <summary>
    /// Clears artistpicturepath for artists whose stored file no longer exists or is not under
    /// generalSettings.ArtistImageFolder, using batched IN-clause updates. Example: a path that
    /// exists but sits in another folder is cleared, as is a path inside the folder whose file was
    /// deleted.
    /// </summary>
    public async Task OptimizeOptionMissingArtistPictures(IGeneralSettings generalSettings)
    {
        // Fetch all artists that have an image path set.
        var sql = "SELECT artist_id, artistpicturepath FROM tblartists WHERE artistpicturepath IS NOT NULL";
        var artistsToCheck = new List<(int Id, string? Path)>();

        using (var con = GetConnection)
        await using (var reader = await ExecuteReaderAsync(sql, con))
        {
            while (await reader.ReadAsync())
            {
                var id = await DbHelpers.GetDbIntAsync(reader, 0, -1);
                var picPath = await DbHelpers.GetDbStringAsync(reader, 1);
                artistsToCheck.Add((id, picPath));
            }
        }

        // Identify invalid IDs
        var invalidIds = new HashSet<int>();
        foreach (var artist in artistsToCheck)
        {
            // Empty or whitespace paths are skipped and left as they are, since there is no file
            // to check.
            if (string.IsNullOrWhiteSpace(artist.Path)) continue;

            var exists = File.Exists(artist.Path);
            var isInCacheFolder = artist.Path.StartsWith(generalSettings.ArtistImageFolder, StringComparison.CurrentCultureIgnoreCase);
            
            // If file is missing OR not in cache folder, mark for update
            if (!exists || !isInCacheFolder)
            {
                invalidIds.Add(artist.Id);
            }
        }

        if (invalidIds.Count == 0)
        {
            return;
        }

        // invalidIds is not used after this call, so letting ChunkExecuteInClause empty it needs
        // no copy.
        sql = "UPDATE tblArtists SET artistpicturepath = NULL WHERE artist_id IN ({0})";
        await ChunkExecuteInClause(invalidIds, sql);
    }

    /// <summary>
    /// Row-by-row version of SyncLastPlayed: keeps the latest played date per track from the user's
    /// history, then updates tblDetail in one transaction. Failures are logged, the transaction
    /// rolled back and nothing is rethrown.
    /// </summary>
    public async Task SyncLastPlayedOld(int userId)
    {
        Log.Info("Optimize:SyncLastPlayed");
        var sql = @"select tblhistory.detail_id, tblhistory.playeddate from tblhistory where tblhistory.User_ID = @userid ";
        var dbParams = new List<DatabaseParameter>()
        {
            new("@userid", userId)
        };
        var items = new Dictionary<int, DateTime>();
        using (var con = GetConnection)
        {
            await using (var reader = await ExecuteReaderAsync(sql, con,dbParams))
            {
                while (await reader.ReadAsync())
                {
                    var detailId = await DbHelpers.GetDbIntAsync(reader, 0, -1);
                    var playedDate = DbHelpers.GetDbDateTime(reader, 1);
                    // Only a later date replaces the stored one, so each entry ends up holding the
                    // maximum. Example: plays on two days for detail 7 leave the later day.
                    if (items.TryGetValue(detailId, out var lp))
                    {
                        if (playedDate > lp)
                        {
                            items[detailId] = playedDate;
                        }
                    }
                    else
                    {
                        items[detailId] = playedDate;
                    }
                }
            }
        }

        using (var dbCon = GetConnection)
        {
            using (var trans = DbTransactionHelper.BeginTransactionCompat(dbCon.DatabaseConnection))
            {
                try
                {
                    sql = "UPDATE tblDetail SET LastPlayed=@playedDate WHERE Detail_ID=@detailId";
                    foreach (var key in items.Keys)
                    {
                        var dbParams2 = new List<DatabaseParameter>()
                        {
                            new("@detailId", key),
                            new("@playedDate", items[key])
                        };
                        ExecuteNonQueryUsingSpecificCon(sql, dbCon.DatabaseConnection, dbParams2, trans,
                            dbCon.DatabaseType == DatabaseTypes.SQLite);
                    }

                    trans.Commit();
                }
                catch (Exception ex)
                {
                    Log?.Warning("SyncLastPlayed: " + ex.Message);
                    trans.Rollback();
                }
            }
        }
    }
    
    /// <summary>
    /// Sets each track's LastPlayed to the latest PlayedDate in the user's history, in one
    /// engine-specific UPDATE. Tracks with no history for the user keep their value. Errors are
    /// logged and rethrown as OptimizeDatabaseException without a step set.
    /// </summary>
    public async Task SyncLastPlayed(int userId)
    {
        Log.Info("Optimize:SyncLastPlayed");

        try
        {
            var sql = string.Empty;

            switch (Connection.DatabaseType)
            {
                case DatabaseTypes.SQLServer:
                    sql = @"
                    UPDATE d
                    SET d.LastPlayed = h.MaxDate
                    FROM tblDetail d
                    INNER JOIN (
                        SELECT Detail_ID, MAX(PlayedDate) as MaxDate
                        FROM tblHistory
                        WHERE User_ID = @userid
                        GROUP BY Detail_ID
                    ) h ON d.Detail_ID = h.Detail_ID";
                    break;

                case DatabaseTypes.MySQL:
                    sql = @"
                    UPDATE tblDetail d
                    INNER JOIN (
                        SELECT Detail_ID, MAX(PlayedDate) as MaxDate
                        FROM tblHistory
                        WHERE User_ID = @userid
                        GROUP BY Detail_ID
                    ) h ON d.Detail_ID = h.Detail_ID
                    SET d.LastPlayed = h.MaxDate";
                    break;

                case DatabaseTypes.PostgreSQL:
                    sql = @"
                    UPDATE tblDetail
                    SET LastPlayed = h.MaxDate
                    FROM (
                        SELECT Detail_ID, MAX(PlayedDate) as MaxDate
                        FROM tblHistory
                        WHERE User_ID = @userid
                        GROUP BY Detail_ID
                    ) h
                    WHERE tblDetail.Detail_ID = h.Detail_ID";
                    break;

                // The EXISTS filter stops the correlated subquery from writing NULL into
                // LastPlayed for tracks the user never played.
                default: // SQLite
                    // Using the correlated subquery style, which avoids the 'FROM'/'JOIN' syntax differences
                    sql = @"
                    UPDATE tblDetail
                    SET LastPlayed = (
                        SELECT MAX(PlayedDate)
                        FROM tblHistory
                        WHERE tblHistory.Detail_ID = tblDetail.Detail_ID
                        AND tblHistory.User_ID = @userid
                    )
                    WHERE EXISTS (
                        SELECT 1
                        FROM tblHistory
                        WHERE tblHistory.Detail_ID = tblDetail.Detail_ID
                        AND tblHistory.User_ID = @userid
                    )";
                    break;
            }

            var dbParams = new List<DatabaseParameter>
            {
                new("@userid", userId)
            };

            await ExecuteNonQueryUsingSpecificConAsync(sql, GetConnection, dbParams);
        }
        catch (Exception ex)
        {
            Log?.Warning("SyncLastPlayed: " + ex.Message);
            throw new OptimizeDatabaseException("Error when syncing last played dates.", ex);
        }
    }
    
    /// <summary>
    /// Rebuilds all indexes of a fixed table list one table at a time; the first failing table
    /// aborts the rest and is reported as OptimizeDatabase.
    /// </summary>
    private async Task OptimizeSqlServerDatabase()
    {
        Progress?.Report(OptimizeDatabaseProgress.Create(OptimizeDatabaseStep.OptimizeDatabase));

        try
        {
            var tables = new List<string>()
            {
                "tblAlbums",
                "tblArtist_x_Detail",
                "tblArtists",
                "tblComments",
                "tblDetail",
                "tblRating",
                "tblAlbumRating",
                "tblArtistRating",
                "tblHistory",
                "tblEntries",
                "tblArtistRelations",
                "tblGenre_x_Detail",
                "tblLabels_x_Detail"

            };
            foreach (var table in tables)
            {
                var sb = new System.Text.StringBuilder();

                // Build index rebuild command
                sb.Append($"ALTER INDEX ALL ON {table} ");
                // FILLFACTOR 80 leaves a fifth of each index leaf page free, SORT_IN_TEMPDB does
                // the rebuild sort in tempdb, and STATISTICS_NORECOMPUTE = ON turns off automatic
                // statistics updates for the rebuilt indexes.
                sb.AppendLine("REBUILD WITH(FILLFACTOR = 80, SORT_IN_TEMPDB = ON, STATISTICS_NORECOMPUTE = ON);");
                await ExecuteNonQueryAsync(sb.ToString(), 90);
            }

        }
        catch (Exception ex)
        {
            throw new OptimizeDatabaseException("Error when optimizing SQL Server database.", ex)
            {
                OptimizeDatabaseStep = OptimizeDatabaseStep.OptimizeDatabase
            };
        }
    }

    private async Task OptimizeSqLiteDatabase()
    {
        Progress?.Report(OptimizeDatabaseProgress.Create(OptimizeDatabaseStep.OptimizeDatabase));

        try
        {
            // VACUUM rewrites the SQLite database file to reclaim free pages; it cannot run inside
            // a transaction, so it is sent as a single statement.
            await ExecuteNonQueryAsync("vacuum;", 90);
        }
        catch (Exception ex)
        {
            throw new OptimizeDatabaseException("Error when optimizing SQLite database.", ex)
            {
                OptimizeDatabaseStep = OptimizeDatabaseStep.OptimizeDatabase
            };
        }
    }

    private async Task OptimizePostgreDatabase()
    {
        Progress?.Report(OptimizeDatabaseProgress.Create(OptimizeDatabaseStep.OptimizeDatabase));

        try
        {
            // Plain VACUUM marks dead PostgreSQL rows as reusable space; it cannot run inside a
            // transaction block.
            await ExecuteNonQueryAsync("vacuum;", 90);
        }
        catch (Exception ex)
        {
            throw new OptimizeDatabaseException("Error when optimizing PostgreSQL database.", ex)
            {
                OptimizeDatabaseStep = OptimizeDatabaseStep.OptimizeDatabase
            };
        }
    }

    /// <summary>
    /// Creates the MySQL indexes first, then rebuilds each table in the list with ALTER TABLE ...
    /// FORCE; a failing table aborts the rest and is reported as OptimizeDatabase.
    /// </summary>
    private async Task OptimizeMySqlDatabase()
    {
        Progress?.Report(OptimizeDatabaseProgress.Create(OptimizeDatabaseStep.OptimizeDatabase));

        try
        {
            EnsureMySqlIndexes();
            var tables = new List<string>
            {
                "tblAlbums",
                "tblArtist_x_Detail",
                "tblArtists",
                "tblComments",
                "tblDetail",
                "tblRating",
                "tblAlbumRating",
                "tblArtistRating",
                "tblHistory",
                "tblEntries",
                "tblArtistRelations",
                "tblGenre_x_Detail",
                "tblLabels_x_Detail"
            };

            var sw = new System.Diagnostics.Stopwatch();
            
            foreach (var table in tables)
            {
                sw.Restart();
                var sql = "ALTER TABLE " + table + " FORCE";
                await ExecuteNonQueryAsync(sql, 600);
            }
        }
        catch (Exception ex)
        {
            throw new OptimizeDatabaseException("Error when optimizing MySQL database.", ex)
            {
                OptimizeDatabaseStep = OptimizeDatabaseStep.OptimizeDatabase
            };
        }
    }

    /// <summary>
    /// Each index statement goes through TryExecute, so an index that already exists or a statement
    /// that fails does not stop the following ones.
    /// </summary>
    private void EnsureMySqlIndexes()
    {
        TryExecute("CREATE INDEX idx_FK_tblDetail_tblAlbums on tblDetail(Album_ID)");
        TryExecute("CREATE INDEX idx_FK_tblArtistRelations_tblArtists on tblArtistRelations(Artist_ID)");
        TryExecute("CREATE INDEX idx_FK_tblArtistRelations_tblArtists1 on tblArtistRelations(RelatedArtist_ID)");
        TryExecute("CREATE INDEX idx_FK_tblArtists_tblCountries on tblArtists(Country_ID)");
        TryExecute("CREATE INDEX idx_FK_tblArtist_x_Detail_tblArtists on tblArtist_x_Detail(Artist_ID)");
        TryExecute("CREATE INDEX idx_FK_tblArtist_x_Detail_tblDetail on tblArtist_x_Detail(Detail_ID)");
        TryExecute("CREATE INDEX IDX_tblDetail_album_id on tblDetail(Album_ID)");
        TryExecute("CREATE INDEX IDX_tblDetail_album_id_detail_id on tblDetail(Album_ID, Detail_ID)");
        TryExecute("CREATE INDEX IDX_tblDetail_path on tblDetail(path)");
        TryExecute("CREATE INDEX IDX_tblDetail_filename on tblDetail(filename)");
        TryExecute("CREATE INDEX IDX_tblDetail_artist on tblDetail(artist)");
        TryExecute("CREATE INDEX IDX_tblDetail_title on tblDetail(title)");
        TryExecute("CREATE INDEX IDX_tblDetail_album on tblDetail(album)");
        TryExecute("CREATE INDEX IDX_tblDetail_artistsortorder on tblDetail(artistsortorder)");
        TryExecute("CREATE INDEX IDX_tblDetail_titlesortorder on tblDetail(titlesortorder)");
        TryExecute("CREATE INDEX IDX_tblDetail_albumsortorder on tblDetail(albumsortorder)");
        TryExecute("CREATE INDEX IDX_tblDetail_genre on tblDetail(genre)");
        TryExecute("CREATE INDEX IDX_tblDetail_publisher on tblDetail(publisher)");
        TryExecute("CREATE INDEX IDX_tblDetail_remix on tblDetail(remix)");
        TryExecute("CREATE INDEX IDX_tblDetail_grouping on tblDetail(grouping)");
        TryExecute("CREATE INDEX IDX_tblAlbums_albumname on tblAlbums(AlbumName)");
        TryExecute("CREATE INDEX IDX_tblAlbums_albumsortorder on tblAlbums(AlbumSortorder)");
        TryExecute("CREATE INDEX IDX_tblAlbums_albumlabel on tblAlbums(AlbumLabel)");
        TryExecute("CREATE INDEX IDX_tblArtists_artistname on tblArtists(ArtistName)");
        TryExecute("CREATE INDEX IDX_tblArtists_artistsortorder on tblArtists(ArtistSortorder)");
        TryExecute("CREATE INDEX IDX_tblAlbums_albumartist on tblAlbums(AlbumArtist)");
        TryExecute("CREATE INDEX IDX_tblAlbums_artist_sortorder on tblAlbums(ArtistSortOrder)");
        TryExecute("CREATE INDEX IDX_tblAlbums_album_path on tblAlbums(AlbumPath)");
        TryExecute("CREATE INDEX IDX_tblDetail_album_artist on tblDetail(AlbumArtist)");
        TryExecute("CREATE INDEX IDX_tblDetail_album_artist_sort_order on tblDetail(AlbumArtistSortOrder)");
        TryExecute("CREATE INDEX IDX_tblArtist_x_Detail_artist on tblArtist_x_Detail(artist)");
        TryExecute("CREATE INDEX IDX_tblArtist_x_Detail_artist_sortorder on tblArtist_x_Detail(ArtistSortOrder)");
        TryExecute("CREATE INDEX idx_FK_tblGenDet_Genre on tblGenre_x_detail(genre_id);");
        TryExecute("CREATE INDEX idx_FK_tblGenDet_Genre2 on tblGenre_x_detail(detail_id);");
        TryExecute("CREATE INDEX idx_fk_tblgen_gen on tblGenres(genrename);");
        TryExecute("CREATE INDEX idx_fk_tblgen_gen1 on tblGenres(genre_id);");
        TryExecute("CREATE INDEX idx_tblcountry_countryid on tblCountries(country_id);");
        TryExecute("CREATE INDEX idx_tblcountry_countryname on tblCountries(countryname);");
        TryExecute("CREATE INDEX idx_artistrating_artist_id on tblartistrating(artist_id);");
        TryExecute("CREATE INDEX idx_FK_tblLdx on tbllabels_x_detail(detail_id)");
        TryExecute("CREATE INDEX idx_artistrating_user_id on tblartistrating(user_id);");
        TryExecute("CREATE INDEX IDX_artists_totalitems on tblArtists(TotalItems);");
        TryExecute("CREATE INDEX IDX_FK_tblArtists_artistid on tblArtists(artist_id)");
        TryExecute("CREATE INDEX IDX_FK_tblgendet_gen on tblGenre_x_detail(genre_id)");
        TryExecute("CREATE INDEX IDX_FK_tblgendet_det on tblGenre_x_detail(detail_id)");
        TryExecute("CREATE INDEX IDX_FK_tblrating_detail on tblRating(detail_id)");
    }
    
    /// <summary>
    /// Turns every CREATE INDEX into CREATE INDEX IF NOT EXISTS, matching the prefix
    /// case-insensitively, and runs it on its own connection with all errors swallowed.
    /// </summary>
    private void TryExecute(string createIndexSql)
    {
        TryExecute(() =>
        {
            ExecNonQueryUsingNewConnection(createIndexSql.Replace("CREATE INDEX ", "CREATE INDEX IF NOT EXISTS ", StringComparison.OrdinalIgnoreCase), false);
        });
    }

    /// <summary>
    /// Runs the action and ignores any exception it throws, so callers get no failure signal.
    /// </summary>
    private void TryExecute(Action action)
    {
        try
        {
            action();
        }
        catch
        {
            // ignored
        }
    }

    /// <summary>
    /// Delegates the per-album item type lookup to GeneralDbHelpers, passing this repository for
    /// database access.
    /// </summary>
    private async Task<byte> GetItemTypeForAlbumAsync(int albumId)
    {
        return await GeneralDbHelpers.GetItemTypeForAlbumAsync(albumId, this);
    }
    #endregion

    /// <summary>
    /// Same statement as the second step of RemoveOrphanedArtists, offered on its own without
    /// progress reporting or exception wrapping.
    /// </summary>
    public async Task ClearNewArtists()
    {
        await ExecuteNonQueryAsync("UPDATE tblartists SET isnew=0",90);
    }

    /// <summary>
    /// Deletes albums that no tblDetail row references, one DELETE per album on the connection used
    /// for reading and outside any transaction. PostgreSQL gets the difference computed in memory
    /// from two id lists; other engines use a NOT IN subquery.
    /// </summary>
    public async Task RemoveOrphanedAlbums()
    {
        Log.Info("Optimize:RemoveOrphanedAlbums(1)");
        var idList = new List<int>();
        if (Connection.DatabaseType == DatabaseTypes.PostgreSQL)
        {
            var albumIds =  new HashSet<int>();
            var detailAlbumIds =  new HashSet<int>();
            // The braces after this declaration are a plain block, not the using body; con stays
            // open until the end of the if branch, so the delete loop below can still use it.
            using var con = GetConnection;
            {
                var sql = "SELECT Album_ID FROM tblAlbums";
                await using (var reader = await ExecuteReaderAsync(sql, con))
                {
                    while (await reader.ReadAsync())
                    {
                        albumIds.Add(await DbHelpers.GetDbIntAsync(reader, 0, -1));
                    }
                }
                Log.Info("Optimize:RemoveOrphanedAlbums(2)");
                sql = "select Album_ID from tblDetail";
                await using (var reader = await ExecuteReaderAsync(sql, con))
                {
                    while (await reader.ReadAsync())
                    {
                        detailAlbumIds.Add(await DbHelpers.GetDbIntAsync(reader, 0, -1));
                    }
                }
                
                // Album ids with no matching detail row are the orphans. Example: albums {1,2,3}
                // with tracks only on 1 and 3 delete album 2.
                foreach (var albumId in albumIds)
                {
                    if (!detailAlbumIds.Contains(albumId))
                    {
                        idList.Add(albumId);
                    }
                }
            }
            Log.Info("Optimize:RemoveOrphanedAlbums(3)");
            foreach (var id in idList)
            {
                var sql = string.Format("DELETE FROM tblAlbums WHERE Album_ID={0}", id);
                ExecuteNonQueryUsingSpecificCon(sql, con.DatabaseConnection, con.DatabaseType, false);
            }
        }
        else
        {
            var sql = "SELECT tblAlbums.Album_ID FROM tblAlbums where tblAlbums.Album_ID not in (select Album_ID from tblDetail)";
            using var con = GetConnection;
            {
                await using (var reader = await ExecuteReaderAsync(sql, con))
                {
                    while (await reader.ReadAsync())
                    {
                        idList.Add(await DbHelpers.GetDbIntAsync(reader, 0, -1));
                    }
                }
                foreach (var id in idList)
                {
                    sql = string.Format("DELETE FROM tblAlbums WHERE Album_ID={0}", id);
                    ExecuteNonQueryUsingSpecificCon(sql, con.DatabaseConnection, con.DatabaseType, false);
                }
            }
        }
    }

    /// <summary>
    /// Deletes tblVolumes rows whose parent_id does not match the collection_id of any row without
    /// a parent, one DELETE per row outside a transaction. Only top-level rows count as valid
    /// parents, so a row whose parent is itself a child row is removed too. Example: top-level
    /// {1,2} and a row (collection 5, parent 3) delete collection 5.
    /// </summary>
    public async Task RemoveOrphanedVolumes()
    {
        Log.Info("Optimize:RemoveOrphanedVolumes(1)");
        var collections = new List<int>();
        var sql = "SELECT collection_id FROM tblVolumes WHERE parent_id IS NULL";
        using (var con = GetConnection)
        {
            await using (var reader = await ExecuteReaderAsync(sql, con))
            {
                while (await reader.ReadAsync())
                {
                    var colId = await DbHelpers.GetDbIntAsync(reader, 0, -1);
                    collections.Add(colId);
                }
            }
        }

        Log.Info("Optimize:RemoveOrphanedVolumes(2)");
        var volumes = new List<InternalVolumeHolder>();
        sql = "SELECT collection_id, parent_id FROM tblVolumes WHERE parent_id IS NOT NULL";
        using (var con = GetConnection)
        {
            await using (var reader = await ExecuteReaderAsync(sql, con))
            {
                while (await reader.ReadAsync())
                {

                    // Column 0 is the row's own collection_id and column 1 its parent_id; they are
                    // stored in VolumeId and CollectionId respectively.
                    var volId = await DbHelpers.GetDbIntAsync(reader, 0, -1);
                    var colId = await DbHelpers.GetDbIntAsync(reader, 1, -1);
                    volumes.Add(new InternalVolumeHolder()
                    {
                        CollectionId = colId,
                        VolumeId =  volId
                    });
                }
            }
        }

        var removeList = new List<int>();
        foreach (var vol in volumes)
        {
            // collections is a List, so each Contains is a linear scan over the top-level ids.
            if (!collections.Contains(vol.CollectionId))
            {
                removeList.Add(vol.VolumeId);
            }
        }
        
        Log.Info("Optimize:RemoveOrphanedVolumes(3)");
        sql = "DELETE FROM tblVolumes WHERE collection_id=@oid";
        var dbParams = new List<DatabaseParameter>()
        {
            new("@oid", 0),
        };
        foreach (var oid in removeList)
        {
            dbParams[0].Value = oid;
            await ExecNonQueryAsync(sql, dbParams);
        }
    }

    /// <summary>
    /// Copies RecYear into ReleaseYear where ReleaseYear is zero or negative; NULL release years do
    /// not satisfy &lt;= 0 and are left unchanged.
    /// </summary>
    public async Task SyncAlbumRecYearToRelYear()
    {
        await ExecuteNonQueryAsync("UPDATE tblAlbums SET ReleaseYear=RecYear WHERE ReleaseYear <= 0",90);
    }

    /// <summary>
    /// Gives tracks without any artist link an artist: names not yet in tblArtists are created,
    /// given ratings for the user, and then every track is linked to the artist whose name equals
    /// its artist text. The order matters, since the final join can only link to artists that
    /// already exist.
    /// </summary>
    public async Task ConnectTracksWithNoArtists(int userId)
    {
        var tracksMissingArtists = await InternalGetTracksWithMissingArtists();
        var allArtists = await InternalGetAllArtists();

        var missingArtists = new List<string>();
        foreach (var detailId in tracksMissingArtists.Keys)
        {
            var artist = tracksMissingArtists[detailId];
            if (string.IsNullOrEmpty(artist)) continue;
            // allArtists compares case-insensitively, so a track artist differing only in case
            // from an existing name is not created again.
            if (!allArtists.ContainsKey(artist))
            {
                missingArtists.Add(artist);
            }
        }

        // Distinct uses the default ordinal comparer, so two spellings that differ only in case
        // here would both be created as separate artists.
        var newArtistIds = await InternalCreateNewArtistsAsync(missingArtists.Distinct().ToList());
        var artistIds = newArtistIds.Values.ToList();
        await InternalCalculateAndCreateArtistRatings(artistIds, userId);
        await InternalConnectArtistToTracks();
    }

    /// <summary>
    /// Adds a link with OrderNumber 1 for every track whose artist text equals an artist's name and
    /// which is not yet linked to that artist. This covers all tracks, so a track already linked to
    /// other artists also gains a link to a matching artist.
    /// </summary>
    private async Task InternalConnectArtistToTracks()
    {
        var sql =
            "INSERT INTO tblArtist_x_Detail (artist_id, detail_id, artistsortorder, OrderNumber) " +
            "SELECT DISTINCT a.artist_id, d.detail_id, d.artistsortorder, 1 " +
            "FROM tblDetail d " +
            "JOIN tblArtists a ON d.artist = a.artistname " +
            "LEFT JOIN tblArtist_x_Detail x ON d.detail_id = x.detail_id AND a.artist_id = x.artist_id " +
            "WHERE x.detail_id IS NULL;";
        await ExecuteNonQueryAsync(sql, 90);
    }

    /// <summary>
    /// Returns detail id to artist text for tracks with no tblArtist_x_Detail row; the LEFT JOIN
    /// with x.detail_id IS NULL keeps only unmatched tracks.
    /// </summary>
    private async Task<Dictionary<int,string>> InternalGetTracksWithMissingArtists()
    {
        var tracksMissingArtists = new Dictionary<int, string>();
        using (var con = GetConnection)
        {
            var sql =
                "SELECT d.detail_id,d.artist " +
                "FROM tblDetail d " +
                "LEFT JOIN tblArtist_x_Detail x ON d.detail_id = x.detail_id " +
                "WHERE x.detail_id IS NULL;";
            await using (var reader = await ExecuteReaderAsync(sql, con))
            {
                while (await reader.ReadAsync())
                {
                    var id = await DbHelpers.GetDbIntAsync(reader, 0, -1);
                    var artistName = await DbHelpers.GetDbStringAsync(reader, 1);
                    tracksMissingArtists.Add(id,artistName);
                }
            }
        }
        return tracksMissingArtists;
    }

    /// <summary>
    /// Maps artist name to id with a case-insensitive comparer; TryAdd keeps the first id when two
    /// names differ only in case.
    /// </summary>
    private async Task<Dictionary<string,int>> InternalGetAllArtists()
    {
        var allArtists = new Dictionary<string, int>(StringComparer.CurrentCultureIgnoreCase);
        using (var con = GetConnection)
        {
            var sql = "SELECT artist_id, artistname FROM tblArtists";
            await using (var reader = await ExecuteReaderAsync(sql, con))
            {
                while (await reader.ReadAsync())
                {
                    var id  = await DbHelpers.GetDbIntAsync(reader, 0, -1);
                    var name = await DbHelpers.GetDbStringAsync(reader, 1);
                    allArtists.TryAdd(name, id);
                }
            }
        }
        return allArtists;
    }

    /// <summary>
    /// Inserts each name as a new artist flagged isnew=1, with its sort order equal to the name,
    /// and reads its id back by name inside the same transaction, so the uncommitted row is
    /// visible. Names must be unique in the list because Dictionary.Add throws on a repeated key.
    /// </summary>
    private async Task<Dictionary<string,int>> InternalCreateNewArtistsAsync(List<string> missingArtists)
    {
        var res = new Dictionary<string, int>();
        using var con = GetConnection;
        using (var transaction = DbTransactionHelper.BeginTransactionCompat(con.DatabaseConnection))
        {
            foreach (var artistName in missingArtists)
            {
                var dbParams = new List<DatabaseParameter>()
                {
                    new("@artistname", artistName),
                    new("@artistsortorder", artistName)
                };
                await ExecuteNonQueryUsingSpecificConAsync("INSERT INTO tblArtists (artistname, artistsortorder, isnew) VALUES (@artistname, @artistsortorder, 1)", con, dbParams, transaction);
                var id = await ExecuteScalarAsync<int>("SELECT artist_id FROM tblArtists WHERE artistname = @artistname", con.DatabaseConnection, con.DatabaseType, transaction, dbParams, 0);
                res.Add(artistName, id);
            }
            transaction.Commit();
        }
        return res;
    }

    /// <summary>
    /// Deletes primary-position artist links (ordernumber 1, no artistfunction) that carry no
    /// artist text when the same track also has a primary link with artist text. Example: detail 20
    /// with PK 100 (artist '') and PK 101 (artist 'Björk') loses row 100; a track whose only
    /// primary link is empty keeps it.
    /// </summary>
    public async Task RemoveIncorrectMultipleArtists()
    {
        Log.Info("Optimize:RemoveIncorrectMultipleArtists(1)");

        var sql =
            "SELECT bad.ArtistXDetailPK " +
            "FROM tblArtist_x_Detail bad " +
            "WHERE (bad.artist IS NULL OR bad.artist = '') " +
            "AND (bad.artistfunction IS NULL OR bad.artistfunction = '') " +
            "AND bad.ordernumber = 1 " +
            "AND EXISTS ( " +
            "    SELECT 1 FROM tblArtist_x_Detail good " +
            "    WHERE good.detail_id = bad.detail_id " +
            "    AND (good.artist IS NOT NULL AND good.artist <> '') " +
            "    AND (good.artistfunction IS NULL OR good.artistfunction = '') " +
            "    AND good.ordernumber = 1 " +
            ")";
        var pkToDelete = new HashSet<int>();

        using (var con = GetConnection)
        {
            await using var reader = await ExecuteReaderAsync(sql, con);
            while (await reader.ReadAsync())
            {
                var localId = await DbHelpers.GetDbIntAsync(reader, 0, -1);
                pkToDelete.Add(localId);
            }
        }

        if (pkToDelete.Count == 0)
        {
            Log.Info("Optimize:RemoveIncorrectMultipleArtists(2) - nothing to remove");
            return;
        }

        Log.Info($"Optimize:RemoveIncorrectMultipleArtists(2) - removing {pkToDelete.Count} invalid record(s)");

        // The primary keys go through ChunkExecuteInClause, so at most 100 ids are placed in each
        // DELETE.
        var deLsql = "DELETE FROM tblArtist_x_Detail WHERE ArtistXDetailPK IN ({0})";
        await ChunkExecuteInClause(pkToDelete, deLsql);
    }

    /// <summary>
    /// Holds one child row of tblVolumes for RemoveOrphanedVolumes: CollectionId receives the row's
    /// parent_id and VolumeId its own collection_id.
    /// </summary>
    private class InternalVolumeHolder
    {
        public int CollectionId { get; init; }
        public int VolumeId { get; init; }
    }
}
