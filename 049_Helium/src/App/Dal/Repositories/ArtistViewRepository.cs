/*
 * Reads and writes artist data for the artist view: artist fields, countries, relations between
 * artists, play statistics, genre and album-artist lookups, and background picture settings. Most
 * statements come from ArtistViewSqlRepository, chosen by the connection's database type, with
 * values bound as DatabaseParameter lists and run through RepositoryBase's execute helpers. Reads
 * open a connection and drain a reader into lists, sets or dictionaries. Batch saves share one
 * connection and transaction across all their statements, handing both to private helpers.
 * Relations are saved by deleting an artist's relation pairs and recreating them from
 * newline-separated names, creating unknown artists along the way. The active user id from
 * HeliumGlobal scopes favourites, ratings, genre lists and statistics.
 */
using System.Collections;
using System.Data;
using System.Data.Common;
using Helium.App.Models;
using Helium.App.Models.Classes;
using Helium.App.Models.Helpers;
using Helium.App.Models.Types;
using Helium.Core.Utils;
using Helium.Dal.Core;
using Helium.Dal.Core.Abstractions.Interfaces;
using Helium.Dal.Core.Helpers;
using Helium.Dal.Core.Repositories.Base;
using Helium.Abstractions.Interfaces;
using Helium.Abstractions.Types;
using Helium.Abstractions.Types;
using Helium.App.Dal.Interfaces;
using Helium.App.Dal.Repositories.Sql;
using ZalreLia.Abstractions.Models;
using BrateRix.Abstractions.Entities.Enums;
using System.Text.Json;
using Helium.Dal.Core.Exceptions;
using IConnection = Helium.Dal.Core.Abstractions.Interfaces.IConnection;

namespace Helium.App.Dal.Repositories
{
    /// <summary>
    /// Connection, GetConnection, Log, FromGenerator and the ExecuteReader, ExecuteScalar and
    /// ExecNonQuery helpers used throughout are inherited from RepositoryBase, not declared here.
    /// </summary>
    public class ArtistViewRepository : RepositoryBase, IArtistViewDal
    {
        /// <summary>
        /// Used only by MergeArtistWithArtist, to rebuild the artist summary for the merged name
        /// once the rows have been moved.
        /// </summary>
        private readonly IArtistUpdaterRepository _artistUpdaterRepository;

        /// <summary>
        /// Injected cache that UpdateArtistsFromScript patches after each database write; the
        /// batch-save paths take a cache as a parameter instead and only read it to resolve names.
        /// </summary>
        private readonly IHeliumArtistCache _artistCache;

        /// <summary>
        /// Explicit interface members that expose the base class's DatabaseType and LikeCommand to
        /// callers holding only IArtistViewDal.
        /// </summary>
        DatabaseTypes IArtistViewDal.DatabaseType => DatabaseType;

        string IArtistViewDal.LikeCommand => LikeCommand;


        /// <summary>
        /// Passes the shared infrastructure to RepositoryBase and keeps the two artist-specific
        /// collaborators; no query runs here.
        /// </summary>
        public ArtistViewRepository(IConnection connection, IImLog log, IExtendedLogging extendedLogging, IArtistUpdaterRepository artistUpdaterRepository, IHeliumArtistCache artistCache, IConnectionProps connectionProps, IFromGenerator fromGenerator) : base(connection, log, extendedLogging, connectionProps, fromGenerator)
        {
            _artistUpdaterRepository = artistUpdaterRepository;
            _artistCache = artistCache;
        }

        /// <summary>
        /// Column 0 holds the country id and column 1 its display name. CreateMissingCountries and
        /// SaveAllArtistChanges both call this to learn which countries already exist.
        /// </summary>
        public async Task<List<HeliumCountry>> CountriesAsync()
        {
            var result = new List<HeliumCountry>();
            var sql = ArtistViewSqlRepository.GetCountries(Connection.DatabaseType);
            using (var con = GetConnection)
            {
                var reader = await ExecuteReaderAsync(sql, con);
                await using (reader)
                {
                    while (await reader.ReadAsync())
                    {
                        result.Add(new HeliumCountry
                        {
                            DisplayName = await DbHelpers.GetDbStringAsync(reader, 1),
                            Id = await DbHelpers.GetDbIntAsync(reader, 0, -1)
                        });
                    }

                    return result;
                }
            }
        }

        /// <summary>
        /// Looks the artist up by name with a scalar query outside any transaction; the private
        /// overload near the end does the same lookup inside a caller's connection and transaction.
        /// </summary>
        public async Task<int> GetArtistIdAsync(string artist)
        {
            var sql = ArtistViewSqlRepository.GetArtistId(Connection.DatabaseType);
            var dbParams = new List<DatabaseParameter>
            {
                new("@name", artist, 0, false)
            };

            return await ExecuteScalarAsIntAsync(sql, dbParams, 0);
        }

        /// <summary>
        /// When isOptimized is set, sqlArg is ignored and a fixed query is used; otherwise sqlArg
        /// is passed to the SQL builder to shape the statement.
        /// </summary>
        public async Task<List<int>> GetArtistIdsAsync(string sqlArg, bool isOptimized = false)
        {
            var sql = isOptimized
                ? ArtistViewSqlRepository.GetArtistIdsOptimized(Connection.DatabaseType)
                : ArtistViewSqlRepository.GetArtistIds(Connection.DatabaseType, sqlArg);
            var result = new List<int>();
            using (var con = GetConnection)
            {
                var reader = await ExecuteReaderAsync(sql, con);
                await using (reader)
                {
                    while (await reader.ReadAsync()) result.Add(await DbHelpers.GetDbIntAsync(reader, 0, -1));

                    return result;
                }
            }
        }

        /// <summary>
        /// The relation type enum is bound as its integer value, so the relation codes stored in
        /// the database must match the enum's numbering.
        /// </summary>
        public async Task<List<int>> GetSimilarArtistIdsAsync(int artistId, HeliumRelationTypes relationTypes)
        {
            var sql = ArtistViewSqlRepository.GetSimilarArtists(Connection.DatabaseType);
            var dbParams = new List<DatabaseParameter>
            {
                new("@artistid", artistId, 0, false),
                new("@relationtype", (int)relationTypes, 0, false)
            };
            var result = new List<int>();
            using (var con = GetConnection)
            {
                var reader = await ExecuteReaderAsync(sql, con, dbParams);
                await using (reader)
                {
                    while (await reader.ReadAsync())
                    {
                        var x = await DbHelpers.GetDbIntAsync(reader, 0, -1);
                        result.Add(x);
                    }

                    return result;
                }
            }
        }

        public void UpdateArtistPicturePath(int artistId, string newPath)
        {
            // Paths longer than 255 characters are cut to their first 255; a 300-character path
            // keeps characters 0 to 254.
            var newPath2 = newPath.Length > 255 ? newPath.Substring(0, 255) : newPath;
            var sql = ArtistViewSqlRepository.UpdateArtistPicture(Connection.DatabaseType);
            var dbParams = new List<DatabaseParameter>
            {
                new("@picturepath", newPath2, 0, false),
                new("@artistId", artistId, 0, false)
            };
            ExecNonQueryUsingNewConnection(sql, dbParams);
        }

        public void SetArtistFavourite(int artistId, bool isFavourite)
        {
            // Clearing a favourite binds NULL instead of 0, so the stored flag is either 1 or
            // NULL. The row is scoped to the active user from HeliumGlobal.
            object data = isFavourite ? 1 : DBNull.Value;
            var sql = ArtistViewSqlRepository.SetArtistFavourite(Connection.DatabaseType);
            var dbParams = new List<DatabaseParameter>
            {
                new("@isfav", data, 0, false),
                new("@artistid", artistId, 0, false),
                new("@userid", HeliumGlobal.Instance.ActiveUserId, 0, false)
            };
            ExecNonQueryUsingNewConnection(sql, dbParams);
        }

        /// <summary>
        /// Reads the stored biography for one artist as a single scalar string.
        /// </summary>
        public string GetBiography(int artistId)
        {
            var sql = ArtistViewSqlRepository.GetBiography(Connection.DatabaseType);
            var dbParams = new List<DatabaseParameter>
            {
                new("@artistid", artistId, 0, false)
            };
            return ExecuteScalarAsString(sql, dbParams);
        }

        /// <summary>
        /// A second relation type other than None marks a two-way relation, so both directions are
        /// deleted, with artistId filling both the artist slot and the related-artist slot. With
        /// None, only rows of relation1 are deleted.
        /// </summary>
        public async Task DeleteRelationsAsync(int artistId, HeliumRelationTypes relation1, HeliumRelationTypes relation2)
        {
            if (relation2 != HeliumRelationTypes.None)
                await InternalDeleteArtistRelations(artistId, (int)relation1, artistId, (int)relation2);
            else
                await InternalDeleteSingleRelation(artistId, (int)relation1);
        }

        /// <summary>
        /// relatedArtist always receives the same id as artistId when called from
        /// DeleteRelationsAsync.
        /// </summary>
        private async Task InternalDeleteArtistRelations(int artistId, int relation1, int relatedArtist, int relation2)
        {
            var sql = ArtistViewSqlRepository.DeleteRelationsByType(Connection.DatabaseType);
            var dbParams = new List<DatabaseParameter>
            {
                new("@artistid", artistId, 0, false),
                new("@relation1", relation1, 0, false),
                new("@relatedartist", relatedArtist, 0, false),
                new("@relation2", relation2, 0, false)
            };
            await ExecNonQueryAsync(sql, dbParams);
        }

        private async Task InternalDeleteSingleRelation(int artistId, int relationId)
        {
            var sql = ArtistViewSqlRepository.DeleteRelationsByTypeSingle(Connection.DatabaseType);
            var dbParams = new List<DatabaseParameter>
            {
                new("@artistid", artistId, 0, false),
                new("@relation", relationId, 0, false)
            };
            await ExecNonQueryAsync(sql, dbParams);
        }

        /// <summary>
        /// Writes artistId to memberId under relation1 and, unless relation2 is None, the mirrored
        /// memberId to artistId row under relation2. Any exception is logged as a warning and not
        /// rethrown.
        /// </summary>
        public async Task AddRelationsAsync(int artistId, int memberId, HeliumRelationTypes relation1, HeliumRelationTypes relation2)
        {
            try
            {
                await InternalCreateGroupMember(artistId, memberId, (int)relation1);
                if (relation2 != HeliumRelationTypes.None) await InternalCreateGroupMember(memberId, artistId, (int)relation2);
            }
            catch (Exception e)
            {
                Log.Warning("Error creating relation: " + e.Message);
            }
        }

        /// <summary>
        /// Inserts one directed relation row. The dedup and transactional paths build the same
        /// CreateGroupMember statement themselves.
        /// </summary>
        private async Task InternalCreateGroupMember(int artistId, int memberId, int relation)
        {
            var sql = ArtistViewSqlRepository.CreateGroupMember(Connection.DatabaseType);
            var dbParams = new List<DatabaseParameter>
            {
                new("@artistid", artistId, 0, false),
                new("@memberid", memberId, 0, false),
                new("@relation", relation, 0, false)
            };
            await ExecNonQueryAsync(sql, dbParams);
        }

        /// <summary>
        /// Null stays null. Strings shorter than maxLength are returned unchanged, and any other
        /// string is replaced by a prefix of itself.
        /// </summary>
        private static string? LimitedString(string? input, int maxLength)
        {
            if (input == null) return null;

            if (input.Length < maxLength) return input;

            return input.Substring(0, maxLength - 1);
        }

        public void UpdateArtistInformation(HeliumArtist artist)
        {
            // The biography is cut to 65534 characters on the passed object itself, so the caller
            // sees the shortened text too.
            if (artist.Biography?.Length > 65534) artist.Biography = artist.Biography.Substring(0, 65534);
            var sql = ArtistViewSqlRepository.UpdateArtistInfo(Connection.DatabaseType);
            // CountryId -1 is bound as NULL; any other value, including 0, is bound as an id. Sort
            // order and URL are limited to 255 characters and born name to 127.
            var dbParams = new List<DatabaseParameter>
            {
                new("@artistId", artist.ArtistId, 0, false),
                new("@biography", DbHelpers.EmptyStr(artist.Biography), 0, false),
                new("@formed", artist.Formed, 0, false),
                new("@disbanded", artist.Disbanded, 0, false),
                new("@artistUrl", DbHelpers.EmptyStr(LimitedString(artist.ArtistUrl, 255)), 0, false),
                new("@bornName", DbHelpers.EmptyStr(LimitedString(artist.BornName, 127)), 0, false),
                new("@formedDate", DbHelpers.EmptyStr(artist.FormedDate), 0, false),
                new("@disbandedDate", DbHelpers.EmptyStr(artist.DisbandedDate), 0, false),
                new("@artistSortOrder", DbHelpers.EmptyStr(LimitedString(artist.ArtistSortOrder, 255)), 0, false),
                new("@isArtist", artist.IsArtist ? 1 : 0, 0, false),
                new("@hasBiography", !string.IsNullOrEmpty(artist.Biography) ? 1 : 0, 0, false),
                artist.CountryId == -1 ? new DatabaseParameter("@countryid", DBNull.Value) : new DatabaseParameter("@countryid", artist.CountryId)
            };
            ExecNonQueryUsingNewConnection(sql, dbParams);
        }

        /// <summary>
        /// Inserts the country, then reads its id back by the same name, so the returned id comes
        /// from that second lookup.
        /// </summary>
        public int CreateCountry(string country)
        {
            InternalCreateCountry(country);
            return InternalGetCountryId(country);
        }

        private void InternalCreateCountry(string country)
        {
            var sql = ArtistViewSqlRepository.CreateCountry(Connection.DatabaseType);
            var dbParams = new List<DatabaseParameter>
            {
                new("@country", country, 0, false)
            };
            ExecNonQueryUsingNewConnection(sql, dbParams);
        }

        /// <summary>
        /// Unlike GetCountryId, any failure here reaches the caller.
        /// </summary>
        private int InternalGetCountryId(string country)
        {
            var sql = ArtistViewSqlRepository.GetCountryId(Connection.DatabaseType);
            var dbParams = new List<DatabaseParameter>
            {
                new("@country", country)
            };
            return ExecuteScalarAsInt(sql, dbParams);
        }

        /// <summary>
        /// Any exception from the lookup is swallowed and reported as -1, the same sentinel that
        /// UpdateArtistInformation turns into NULL.
        /// </summary>
        public int GetCountryId(string country)
        {
            try
            {
                return InternalGetCountryId(country);
            }
            catch
            {
                return -1;
            }
        }

        /// <summary>
        /// Creates the artist with a null transaction. The connection is disposed when the method
        /// returns.
        /// </summary>
        public async Task<int> CreateArtistAsync(string name)
        {
            using var con = GetConnection;
            return await CreateArtistAsyncExactConnection(name, con, null);
        }

        /// <summary>
        /// Expects column 0 detail id, 1 album id, 2 title, 3 subtitle, 4 category, 5 favourite
        /// flag and 6 play count. Only a flag value of 1 counts as favourite and also selects the
        /// favourite icon path. idx becomes Order, so Order follows the query's row order, starting
        /// at 1.
        /// </summary>
        private static async Task<ArtistPlaysStatisticsItem> InternalPopulateStatisticItemAsync(DbDataReader reader, int idx)
        {
            var fav = await DbHelpers.GetDbIntAsync(reader, 5, -1) == 1;
            var title = await DbHelpers.GetDbStringAsync(reader, 2);
            var subtitle = await DbHelpers.GetDbStringAsync(reader, 3);
            var cat = await DbHelpers.GetDbStringAsync(reader, 4);
            // Title, category and subtitle are merged into one display title by the helper before
            // being stored.
            var aggregatedTitle = TalrofenHelpers.TitleString(title, cat, subtitle, false);

            return new ArtistPlaysStatisticsItem
            {
                DetailId = await DbHelpers.GetDbIntAsync(reader, 0, -1),
                AlbumId = await DbHelpers.GetDbIntAsync(reader, 1, -1),
                Title = aggregatedTitle,
                Count = await DbHelpers.GetDbIntAsync(reader, 6, -1),
                Order = idx,
                FavouriteFilename = fav ? "/Images/isfavr.png" : "/Images/isnfav.png",
                IsFavourite = fav
            };
        }

        /// <summary>
        /// Works in two steps: it first collects the artist's detail ids, then inlines them as a
        /// comma list into the statistics query. Ids 12, 40 and 41 give the text "12,40,41". An
        /// artist with no detail ids gets an empty list and no second query runs.
        /// </summary>
        private async Task<List<ArtistPlaysStatisticsItem>> SqLiteArtistPlaysStatisticsItemsAsync(HeliumArtist artist)
        {
            var result = new List<ArtistPlaysStatisticsItem>();

            var detailIds = await InternalGetDetailIdsForArtist(artist.ArtistId);
            Log?.Info($"SqLiteArtistPlaysStatisticsItemsAsync: artist {artist.ArtistId} ({artist.ArtistName}) has {detailIds.Count} detail ids, userId={HeliumGlobal.Instance.ActiveUserId}");
            if (detailIds.Count == 0)
                return result;

            using var con = GetConnection;
            var idList = string.Join(",", detailIds);
            var sql = ArtistViewSqlRepository.GetPlayStatisticsForArtistSqlite(Connection.DatabaseType, idList);
            var dbParams = new List<DatabaseParameter>
            {
                new("@userid", HeliumGlobal.Instance.ActiveUserId, 0, false)
            };
            var reader = await ExecuteReaderAsync(sql, con, dbParams);
            await using (reader)
            {
                var idx = 1;
                while (await reader.ReadAsync())
                {
                    result.Add(await InternalPopulateStatisticItemAsync(reader, idx));
                    idx++;
                }
                // The full SQL text is logged together with the number of rows read.
                Log?.Info($"SqLiteArtistPlaysStatisticsItemsAsync: artist {artist.ArtistId} query returned {result.Count} rows. sql=[{sql}]");
                return result;
            }
        }

        /// <summary>
        /// Returns a set, so a detail id found in several rows appears only once in the comma list
        /// built from it.
        /// </summary>
        private async Task<HashSet<int>> InternalGetDetailIdsForArtist(int artistId)
        {
            var sql = ArtistViewSqlRepository.GetDetailIdsForArtist(Connection.DatabaseType);
            var dbParams = new List<DatabaseParameter>
            {
                new("@artistid", artistId, 0, false)
            };
            var result = new HashSet<int>();
            using (var con = GetConnection)
            {
                var reader = await ExecuteReaderAsync(sql, con, dbParams);
                await using (reader)
                {
                    while (await reader.ReadAsync())
                    {
                        var x = await DbHelpers.GetDbIntAsync(reader, 0, -1);
                        result.Add(x);
                    }

                    return result;
                }
            }
        }

        public async Task<List<ArtistPlaysStatisticsItem>> ArtistPlaysStatisticsItemsAsync(HeliumArtist artist)
        {
            // SQLite goes through the two-step variant; every other database runs a single query
            // bound to the artist and the active user.
            if (Connection.DatabaseType == DatabaseTypes.SQLite)
                return await SqLiteArtistPlaysStatisticsItemsAsync(artist);

            var sql = ArtistViewSqlRepository.GetPlayStatisticsForArtist(Connection.DatabaseType);
            var dbParams = new List<DatabaseParameter>
            {
                new("@artistid", artist.ArtistId, 0, false),
                new("@userId", HeliumGlobal.Instance.ActiveUserId, 0, false)
            };
            var result = new List<ArtistPlaysStatisticsItem>();
            using (var con = GetConnection)
            {
                var reader = await ExecuteReaderAsync(sql, con, dbParams);
                await using (reader)
                {
                    var idx = 1;
                    while (await reader.ReadAsync())
                    {
                        result.Add(await InternalPopulateStatisticItemAsync(reader, idx));

                        idx++;
                    }

                    return result;
                }
            }
        }

        /// <summary>
        /// Tag and Name both come from column 0, Name as its decimal text, and Value comes from
        /// column 1. Errors are logged, and rows read before a failure are still returned because
        /// result is declared outside the try.
        /// </summary>
        public async Task<List<TextItem>> GetArtistOverallStatisticsAsync(HeliumArtist artist)
        {
            var result = new List<TextItem>();
            try
            {
                var sql = ArtistViewSqlRepository.GetArtistOverallStatistics(Connection.DatabaseType);
                var dbParams = new List<DatabaseParameter>
                {
                    new("@artistid", artist.ArtistId, 0, false),
                    new("@userId", HeliumGlobal.Instance.ActiveUserId, 0, false)
                };
                using (var con = GetConnection)
                {
                    var reader = await ExecuteReaderAsync(sql, con, dbParams);
                    await using (reader)
                    {
                        while (await reader.ReadAsync())
                            result.Add(new TextItem
                            {
                                Tag = await DbHelpers.GetDbIntAsync(reader, 0, -1),
                                Value = await DbHelpers.GetDbIntAsync(reader, 1, -1),
                                Name = (await DbHelpers.GetDbIntAsync(reader, 0, -1)).ToString()
                            });
                    }
                }
            }
            catch (Exception x)
            {
                Log.Warning("Cannot fetch GetArtistOverallStatisticsAsync: " + x.Message);
            }

            return result;
        }

        /// <summary>
        /// Filtered by the active user as well as the genre. Ids come back in query order, and
        /// duplicates are kept.
        /// </summary>
        public async Task<List<int>> GetArtistsForGenreAsync(int genreId)
        {
            var sql = ArtistViewSqlRepository.GetArtistsForGenre(Connection.DatabaseType);
            var dbParams = new List<DatabaseParameter>
            {
                new("@genreid", genreId, 0, false),
                new("@userid", HeliumGlobal.Instance.ActiveUserId, 0, false)
            };
            var result = new List<int>();
            using (var con = GetConnection)
            {
                var reader = await ExecuteReaderAsync(sql, con, dbParams);
                await using (reader)
                {
                    while (await reader.ReadAsync())
                    {
                        var x = await DbHelpers.GetDbIntAsync(reader, 0, -1);
                        result.Add(x);
                    }

                    return result;
                }
            }
        }

        public async Task<List<int>> GetArtistsForGenreStyleAsync(int styleId)
        {
            var result = new List<int>();
            // styleId 0 selects artists whose style is NULL; any other id is inlined, so 12
            // becomes the clause " = 12". Because styleId is an int, only digits and a possible
            // minus sign reach the SQL text.
            var clause = styleId == 0 ? " IS NULL" : " = " + styleId;
            var sql = ArtistViewSqlRepository.GetArtistsForGenreStyle(Connection.DatabaseType, clause);
            var dbParams = new List<DatabaseParameter>
            {
                new("@userid", HeliumGlobal.Instance.ActiveUserId, 0, false)
            };
            using (var con = GetConnection)
            {
                var reader = await ExecuteReaderAsync(sql, con, dbParams);
                await using (reader)
                {
                    while (await reader.ReadAsync())
                    {
                        var x = await DbHelpers.GetDbIntAsync(reader, 0, -1);
                        result.Add(x);
                    }

                    return result;
                }
            }
        }

        /// <summary>
        /// The filter is raw SQL condition text and no parameters are bound. It is appended to the
        /// template handed to FromGenerator, and after FixBackslashForMySql it becomes the WHERE
        /// clause of the final statement, so it must be valid SQL for the active database.
        /// </summary>
        public async Task<HashSet<int>> GetFilteredArtistIdsAsync(string filter)
        {
            var fromClause = FromGenerator.GenerateFromExpression(
                "SELECT DISTINCT tblArtists.Artist_ID FROM {0} WHERE {1} " + filter, "");
            var sql = $"SELECT DISTINCT tblArtists.Artist_ID FROM {fromClause} WHERE {DbHelpers.FixBackslashForMySql(filter, false, false)}";
            var result = new HashSet<int>();
            using var con = GetConnection;
            var reader = await ExecuteReaderAsync(sql, con);
            await using (reader)
            {
                while (await reader.ReadAsync())
                {
                    var x = await DbHelpers.GetDbIntAsync(reader, 0, -1);
                    result.Add(x);
                }
            }

            return result;
        }

        /// <summary>
        /// An empty or missing JSON value yields defaults from HeliumGlobal, with opacity falling
        /// back to 0.4 when that setting is null. Otherwise the stored JSON is deserialized, and
        /// stored text "null" gives a null result, which is why the return type is nullable.
        /// </summary>
        public BackgroundPictureOptions? GetBackgroundPictureOptions(int id)
        {
            var sql = ArtistViewSqlRepository.GetArtistPictureOptions(Connection.DatabaseType);
            var dbParams = new List<DatabaseParameter>
            {
                new("@artistid", id, 0, false)
            };
            var json = ExecuteScalarAsString(sql, dbParams);
            return string.IsNullOrEmpty(json)
                ? new BackgroundPictureOptions
                {
                    Blur = HeliumGlobal.Instance.BackgroundBlurArtists,
                    Opacity = HeliumGlobal.Instance.BackgroundOpacityArtists ?? 0.4,
                    PictureOptions = HeliumGlobal.Instance.BackgroundPictureModeArtists
                }
                : JsonSerializer.Deserialize<BackgroundPictureOptions>(json);
        }

        /// <summary>
        /// A null options object serializes to the text "null", which GetBackgroundPictureOptions
        /// turns back into null instead of defaults.
        /// </summary>
        public void SaveBackgroundPictureOptions(BackgroundPictureOptions? options, int artistId)
        {
            var json = JsonSerializer.Serialize(options);
            var sql = ArtistViewSqlRepository.UpdateArtistPictureOptions(Connection.DatabaseType);
            var dbParams = new List<DatabaseParameter>
            {
                new("@settings", json, 0, false),
                new("@artistid", artistId, 0, false)
            };
            ExecNonQueryUsingNewConnection(sql, dbParams);
        }

        /// <summary>
        /// The sentinel -1 is removed from the caller's own set, not from a copy. For {3, -1, 7}
        /// the inlined list is "3,7". For {-1}, or an empty set, the method returns an empty set
        /// without building any SQL, which keeps an empty id list out of the statement.
        /// </summary>
        public async Task<HashSet<int>> GetArtistIdsFromDetailIdsAsync(HashSet<int> ids)
        {
            var result = new HashSet<int>();
            if (ids.Count == 0) return result;
            ids.Remove(-1);
            if (ids.Count == 0) return result;
            var idls = string.Join(",", ids);
            var sql = ArtistViewSqlRepository.GetArtistIdsFromDetailIds(Connection.DatabaseType, idls);
            using (var con = GetConnection)
            {
                var reader = await ExecuteReaderAsync(sql, con);
                await using (reader)
                {
                    while (await reader.ReadAsync())
                    {
                        var x = await DbHelpers.GetDbIntAsync(reader, 0, -1);
                        result.Add(x);
                    }

                    return result;
                }
            }
        }

        /// <summary>
        /// First updates the artist row's name, then the name stored on the artist-detail rows. The
        /// two updates are separate calls with no transaction around them.
        /// </summary>
        public void RenameArtist(int artistId, string newName)
        {
            InternalRenameArtist(artistId, newName);
            InternalUpdateArtistDetail(artistId, newName);
        }

        private void InternalRenameArtist(int artistId, string newName)
        {
            var sql = ArtistViewSqlRepository.UpdateArtistName(Connection.DatabaseType);
            var dbParams = new List<DatabaseParameter>
            {
                new("@artistid", artistId, 0, false),
                new("@name", newName, 0, false)
            };
            ExecNonQueryUsingNewConnection(sql, dbParams);
        }

        private void InternalUpdateArtistDetail(int artistId, string newName)
        {
            var sql = ArtistViewSqlRepository.UpdateArtistDetailName(Connection.DatabaseType);
            var dbParams = new List<DatabaseParameter>
            {
                new("@artistid", artistId, 0, false),
                new("@name", newName, 0, false)
            };
            ExecNonQueryUsingNewConnection(sql, dbParams);
        }

        /// <summary>
        /// Moves data from oldId to newId in this order: detail rows (renamed to newName), ratings,
        /// relations owned by the old id, relations pointing at it, then removal of orphaned
        /// relations. The summary for newName is rebuilt next, and the old id's remaining relations
        /// are deleted only when the ids differ, so merging an artist into itself keeps them. An
        /// exception stops the sequence and is logged; no transaction is opened here.
        /// </summary>
        public async Task MergeArtistWithArtist(int oldId, int newId, string newName)
        {
            try
            {
                await InternalUpdateArtistDetailMerge(newName, newId, oldId);
                await InternalUpdateArtistRatingMerge(newId, oldId);
                await InternalUpdateArtistRelationsMerge(newId, oldId);
                await InternalUpdateRelatedArtistMerge(newId, oldId);
                await InternalDeleteOrphanedRelationsMerge();
                // Task.Run moves the synchronous summary update off the calling thread, and
                // awaiting it keeps the final delete after it.
                await Task.Run(() => { _artistUpdaterRepository.UpdateArtistSummaryByArtistNameFromAdd(ArtistSummaryUpdateModes.Single, [newName]); });
                if (oldId != newId) await InternalDeleteOldRelationsMerge(oldId);
            }
            catch (Exception e)
            {
                Log.Warning("Error merging artist with artist: " + e.Message);
            }
        }

        private async Task InternalUpdateArtistDetailMerge(string artist, int artistId, int oldArtistId)
        {
            var sql = ArtistViewSqlRepository.UpdateArtistDetailMerge(Connection.DatabaseType);
            var dbParams = new List<DatabaseParameter>
            {
                new("@artist", artist, 0, false),
                new("@artistid", artistId, 0, false),
                new("@oldartistid", oldArtistId, 0, false)
            };
            await ExecNonQueryAsync(sql, dbParams);
        }

        private async Task InternalUpdateArtistRatingMerge(int artistId, int oldArtistId)
        {
            var sql = ArtistViewSqlRepository.UpdateArtistRatingMerge(Connection.DatabaseType);
            var dbParams = new List<DatabaseParameter>
            {
                new("@newid", artistId, 0, false),
                new("@oldid", oldArtistId, 0, false)
            };
            await ExecNonQueryAsync(sql, dbParams);
        }

        private async Task InternalUpdateArtistRelationsMerge(int artistId, int oldArtistId)
        {
            var sql = ArtistViewSqlRepository.UpdateArtistRelationsMerge(Connection.DatabaseType);
            var dbParams = new List<DatabaseParameter>
            {
                new("@newid", artistId, 0, false),
                new("@oldid", oldArtistId, 0, false)
            };
            await ExecNonQueryAsync(sql, dbParams);
        }

        private async Task InternalUpdateRelatedArtistMerge(int artistId, int oldArtistId)
        {
            var sql = ArtistViewSqlRepository.UpdateRelatedArtistMerge(Connection.DatabaseType);
            var dbParams = new List<DatabaseParameter>
            {
                new("@newid", artistId, 0, false),
                new("@oldid", oldArtistId, 0, false)
            };
            await ExecNonQueryAsync(sql, dbParams);
        }

        /// <summary>
        /// Binds no parameters and uses the new-connection helper, unlike the other merge steps.
        /// </summary>
        private async Task InternalDeleteOrphanedRelationsMerge()
        {
            var sql = ArtistViewSqlRepository.DeleteOrphanedRelationsMerge(Connection.DatabaseType);
            await ExecNonQueryUsingNewConnectionAsync(sql);
        }

        private async Task InternalDeleteOldRelationsMerge(int oldArtistId)
        {
            var sql = ArtistViewSqlRepository.DeleteOldRelationsMerge(Connection.DatabaseType);
            var dbParams = new List<DatabaseParameter>
            {
                new("@oldid", oldArtistId, 0, false)
            };
            await ExecNonQueryAsync(sql, dbParams);
        }

        /// <summary>
        /// Owned rows are handled before rows that point at the artist. Each half rewrites its rows
        /// only when duplicates exist.
        /// </summary>
        public async Task DeduplicateArtistRelationsAsync(int artistId)
        {
            await DeduplicateOwnedRelationsAsync(artistId);
            await DeduplicateRelatedRelationsAsync(artistId);
        }

        /// <summary>
        /// Reads the (member, relation) pairs owned by the artist. For rows (5,1), (5,1) and (8,2),
        /// the distinct list has 2 entries against 3 rows, so all owned rows are deleted and (5,1)
        /// and (8,2) are inserted again. When there are no duplicates, nothing is written.
        /// </summary>
        private async Task DeduplicateOwnedRelationsAsync(int artistId)
        {
            var selectSql = ArtistViewSqlRepository.GetRelationsOwnedByArtist(Connection.DatabaseType);
            var selectParams = new List<DatabaseParameter>
            {
                new("@artistid", artistId, 0, false)
            };

            var rows = new List<(int memberId, int relation)>();
            using (var con = GetConnection)
            {
                var reader = await ExecuteReaderAsync(selectSql, con, selectParams);
                await using (reader)
                {
                    while (await reader.ReadAsync())
                    {
                        rows.Add((await DbHelpers.GetDbIntAsync(reader, 0, -1),
                                  await DbHelpers.GetDbIntAsync(reader, 1, -1)));
                    }
                }
            }

            // Tuple Distinct compares both fields, so the same member under two relation types
            // keeps both rows.
            var distinct = rows.Distinct().ToList();
            if (distinct.Count == rows.Count) return;

            var deleteSql = ArtistViewSqlRepository.DeleteAllRelationsOwnedByArtist(Connection.DatabaseType);
            await ExecNonQueryAsync(deleteSql, new List<DatabaseParameter>
            {
                new("@artistid", artistId, 0, false)
            });

            foreach (var (memberId, relation) in distinct)
            {
                var insertSql = ArtistViewSqlRepository.CreateGroupMember(Connection.DatabaseType);
                var insertParams = new List<DatabaseParameter>
                {
                    new("@artistid", artistId, 0, false),
                    new("@memberid", memberId, 0, false),
                    new("@relation", relation, 0, false)
                };
                await ExecNonQueryAsync(insertSql, insertParams);
            }
        }

        /// <summary>
        /// Mirror of DeduplicateOwnedRelationsAsync for rows in which this artist is the member. On
        /// reinsertion the other artist goes back into the owner slot and this artist into the
        /// member slot, so each row keeps its direction.
        /// </summary>
        private async Task DeduplicateRelatedRelationsAsync(int artistId)
        {
            var selectSql = ArtistViewSqlRepository.GetRelationsPointingToArtist(Connection.DatabaseType);
            var selectParams = new List<DatabaseParameter>
            {
                new("@artistid", artistId, 0, false)
            };

            var rows = new List<(int relatedArtist, int relation)>();
            using (var con = GetConnection)
            {
                var reader = await ExecuteReaderAsync(selectSql, con, selectParams);
                await using (reader)
                {
                    while (await reader.ReadAsync())
                    {
                        rows.Add((await DbHelpers.GetDbIntAsync(reader, 0, -1),
                                  await DbHelpers.GetDbIntAsync(reader, 1, -1)));
                    }
                }
            }

            var distinct = rows.Distinct().ToList();
            if (distinct.Count == rows.Count) return;

            var deleteSql = ArtistViewSqlRepository.DeleteAllRelationsPointingToArtist(Connection.DatabaseType);
            await ExecNonQueryAsync(deleteSql, new List<DatabaseParameter>
            {
                new("@artistid", artistId, 0, false)
            });

            foreach (var (relatedArtist, relation) in distinct)
            {
                var insertSql = ArtistViewSqlRepository.CreateGroupMember(Connection.DatabaseType);
                var insertParams = new List<DatabaseParameter>
                {
                    new("@artistid", relatedArtist, 0, false),
                    new("@memberid", artistId, 0, false),
                    new("@relation", relation, 0, false)
                };
                await ExecNonQueryAsync(insertSql, insertParams);
            }
        }

        /// <summary>
        /// Column 0 is the genre name and column 1 its id.
        /// </summary>
        public async Task<List<HeliumGenre>> GenresFromArtistAsync(int artistId)
        {
            var result = new List<HeliumGenre>();
            var sql = ArtistViewSqlRepository.GenresFromArtist(Connection.DatabaseType);
            var dbParams = new List<DatabaseParameter>
            {
                new("@artistId", artistId, 0, false)
            };
            using (var con = GetConnection)
            {
                var reader = await ExecuteReaderAsync(sql, con, dbParams);
                await using (reader)
                {
                    while (await reader.ReadAsync())
                        result.Add(new HeliumGenre
                        {
                            Genre = await DbHelpers.GetDbStringAsync(reader, 0),
                            Id = await DbHelpers.GetDbIntAsync(reader, 1, -1)
                        });
                    return result;
                }
            }
        }

        /// <summary>
        /// Only id and name are read. IsAlbumArtist is set to true on every item, and all other
        /// fields keep their defaults.
        /// </summary>
        public async Task<List<HeliumArtist>> GetAllAlbumArtistsAsync()
        {
            var sql = ArtistViewSqlRepository.GetAllAlbumArtists(Connection.DatabaseType);
            var result = new List<HeliumArtist>();
            using (var con = GetConnection)
            {
                var reader = await ExecuteReaderAsync(sql, con);
                await using (reader)
                {
                    while (await reader.ReadAsync())
                        result.Add(new HeliumArtist
                        {
                            ArtistId = await DbHelpers.GetDbIntAsync(reader, 0, -1),
                            ArtistName = await DbHelpers.GetDbStringAsync(reader, 1),
                            IsAlbumArtist = true
                        });
                    return result;
                }
            }
        }

        /// <summary>
        /// Groups album ids under artist id: rows (4,10), (4,11), (9,10) give {4:[10,11], 9:[10]}.
        /// Lists keep row order and can hold duplicates. Values are read with the synchronous
        /// GetDbInt inside the async loop.
        /// </summary>
        public async Task<Dictionary<int, List<int>>> GetAlbumArtistMapperAsync()
        {
            var sql = ArtistViewSqlRepository.GetAlbumArtistMapper(Connection.DatabaseType);
            var result = new Dictionary<int, List<int>>();
            using (var con = GetConnection)
            {
                var reader = await ExecuteReaderAsync(sql, con);
                await using (reader)
                {
                    while (await reader.ReadAsync())
                    {
                        var artistId = DbHelpers.GetDbInt(reader, 0);
                        var albId = DbHelpers.GetDbInt(reader, 1);
                        if (!result.TryGetValue(artistId, out var list))
                        {
                            list = [];
                            result[artistId] = list;
                        }
                        list.Add(albId);
                    }
                    return result;
                }
            }
        }

        /// <summary>
        /// Same grouping as GetAlbumArtistMapperAsync, but keyed by album id and collecting each
        /// album's command strings in row order.
        /// </summary>
        public async Task<Dictionary<int, List<string>>> GetAlbumArtistCommandsAsync()
        {
            var sql = ArtistViewSqlRepository.GetAlbumArtistCommands(Connection.DatabaseType);
            var result = new Dictionary<int, List<string>>();
            using (var con = GetConnection)
            {
                var reader = await ExecuteReaderAsync(sql, con);
                await using (reader)
                {
                    while (await reader.ReadAsync())
                    {
                        var albId = DbHelpers.GetDbInt(reader, 0);
                        var cmd = await DbHelpers.GetDbStringAsync(reader, 1);
                        if (!result.TryGetValue(albId, out var list))
                        {
                            list = [];
                            result[albId] = list;
                        }
                        list.Add(cmd);
                    }
                    return result;
                }
            }
        }

        public void UpdateArtistInformationLite(HeliumArtist? artist)
        {
            if (artist.Biography?.Length > 65534) artist.Biography = artist.Biography.Substring(0, 65534);

            var sql = artist.CountryId > 0
                ? ArtistViewSqlRepository.UpdateArtistInfoLiteWithCountry(Connection.DatabaseType)
                : ArtistViewSqlRepository.UpdateArtistInfoLite(Connection.DatabaseType);

            var sortOrder = DbHelpers.EmptyStr(LimitedString(artist.ArtistSortOrder, 255));

            var dbParams = new List<DatabaseParameter>
            {
                new("@artistId", artist.ArtistId, 0, false),
                new("@biography", DbHelpers.EmptyStr(artist.Biography), 0, false),
                new("@formed", artist.Formed, 0, false),
                new("@disbanded", artist.Disbanded, 0, false),
                new("@artistUrl", DbHelpers.EmptyStr(LimitedString(artist.ArtistUrl, 255)), 0, false),
                new("@bornName", DbHelpers.EmptyStr(LimitedString(artist.BornName, 127)), 0, false),
                new("@formedDate", DbHelpers.EmptyStr(artist.FormedDate), 0, false),
                new("@disbandedDate", DbHelpers.EmptyStr(artist.DisbandedDate), 0, false),
                new("@artistsortorder", sortOrder, 0, false),
                new("@isArtist", artist.IsArtist ? 1 : 0, 0, false),
                new("@hasBiography", !string.IsNullOrEmpty(artist.Biography) ? 1 : 0, 0, false)
            };
            if (artist.CountryId > 0) dbParams.Add(new DatabaseParameter("@countryid", artist.CountryId));
            ExecNonQueryUsingNewConnection(sql, dbParams);
        }

        /// <summary>
        /// Each artist is written to the database first. If the injected cache holds that id, the
        /// edited fields are copied onto the cached entry and it is stored back under the same id.
        /// Artists that are not cached are only written to the database.
        /// </summary>
        public void UpdateArtistsFromScript(List<HeliumArtist> artists)
        {
            foreach (var artist in artists)
            {
                UpdateArtistInformationLite(artist);
                if (_artistCache.Exists(artist.ArtistId))
                {
                    var artis = _artistCache.GetById(artist.ArtistId);
                    artis.ArtistUrl = artist.ArtistUrl;
                    artis.Biography = artist.Biography;
                    artis.Country = artist.Country;
                    artis.Disbanded = artist.Disbanded;
                    artis.Formed = artist.Formed;
                    artis.ArtistName = artist.ArtistName;
                    artis.ArtistSortOrder = artist.ArtistSortOrder;
                    artis.IsArtist = artist.IsArtist;
                    artis.BornName = artist.BornName;
                    _artistCache.Data[artis.ArtistId] = artis;
                }
            }
        }

        /// <summary>
        /// Upper-cases each name, takes the first character of each non-empty one, and returns them
        /// distinct and sorted: "abba", "Acdc" and "beatles" give ["A", "B"].
        /// </summary>
        public async Task<List<string>> RelationLetters()
        {
            var sql = ArtistViewSqlRepository.RelationLetters(Connection.DatabaseType);
            using var con = GetConnection;
            var names = new List<string>();
            var reader = await ExecuteReaderAsync(sql, con);
            await using (reader)
            {
                while (await reader.ReadAsync())
                {
                    var name = await DbHelpers.GetDbStringAsync(reader, 0);
                    names.Add(name.ToUpperInvariant());
                }
            }

            return (from x in names where !string.IsNullOrEmpty(x) select x.Substring(0, 1) into x select x)
                .Distinct()
                .OrderBy(x => x).ToList();
        }

        /// <summary>
        /// Synchronous twin of RelationLetters that reads through GetDbStringSafe; the reduction to
        /// sorted distinct initials is the same.
        /// </summary>
        public List<string> RelationLettersSync()
        {
            var sql = ArtistViewSqlRepository.RelationLetters(Connection.DatabaseType);
            using var con = GetConnection;
            var names = new List<string>();
            using (var reader = ExecuteReader(sql, con))
            {
                while (reader.Read()) names.Add(DbHelpers.GetDbStringSafe(reader, 0).ToUpperInvariant());
            }
            return (from x in names where !string.IsNullOrEmpty(x) select x.Substring(0, 1) into x select x)
                .Distinct()
                .OrderBy(x => x).ToList();
        }

        /// <summary>
        /// Returns each name from column 0 with the count from column 1 for the given letter. The
        /// letter is bound as a parameter, and the SQL decides how it matches.
        /// </summary>
        public async Task<List<(string name, int count)>> RelationsForLetter(string letter)
        {
            var sql = ArtistViewSqlRepository.RelationsForLetter(Connection.DatabaseType);
            var dbParams = new List<DatabaseParameter>
            {
                new("@letter", letter, 0, false)
            };
            var result = new List<(string name, int count)>();
            using (var con = GetConnection)
            {
                var reader = await ExecuteReaderAsync(sql, con, dbParams);
                await using (reader)
                {
                    while (await reader.ReadAsync())
                    {
                        var name = await DbHelpers.GetDbStringAsync(reader, 0);
                        var count = await DbHelpers.GetDbIntAsync(reader, 1, -1);
                        result.Add((name, count));
                    }

                    return result;
                }
            }
        }

        /// <summary>
        /// Synchronous twin of RelationsForLetter, using the Safe readers.
        /// </summary>
        public List<(string name, int count)> RelationsForLetterSync(string letter)
        {
            var sql = ArtistViewSqlRepository.RelationsForLetter(Connection.DatabaseType);
            var dbParams = new List<DatabaseParameter>
            {
                new("@letter", letter, 0, false)
            };
            var result = new List<(string name, int count)>();
            using (var con = GetConnection)
            {
                using (var reader = ExecuteReader(sql, con, dbParams))
                {
                    while (reader.Read())
                    {
                        var name = DbHelpers.GetDbStringSafe(reader, 0);
                        var count = DbHelpers.GetDbIntSafe(reader, 1);
                        result.Add((name, count));
                    }

                    return result;
                }
            }
        }

        /// <summary>
        /// Links one artist to a newline-separated block of related names, plus the forward
        /// relation and the reverse relation (or None) written for each name.
        /// </summary>
        private record RelationsHolder(int ArtistId, string Content, HeliumRelationTypes Relation1, HeliumRelationTypes Relation2);

        /// <summary>
        /// Each relation code in the list switches on one flag: 99 HasAkas, 3 HasFollowers, 6
        /// HasGroupMembers, 2 HasInfluences, 7 HasMemberOf, 5 HasPerformedSongs, 4 HasSeeAlso, 1
        /// HasSimilar. Other codes are ignored, and a repeated code sets the same flag again. For
        /// [1, 1, 7], only HasSimilar and HasMemberOf are true.
        /// </summary>
        private static HeliumArtistRelations AggregateArtistRelationResult(List<int> idl)
        {
            var result = new HeliumArtistRelations();
            if (idl.IndexOf(99) != -1) result.HasAkas = true;
            if (idl.IndexOf(3) != -1) result.HasFollowers = true;
            if (idl.IndexOf(6) != -1) result.HasGroupMembers = true;
            if (idl.IndexOf(2) != -1) result.HasInfluences = true;
            if (idl.IndexOf(7) != -1) result.HasMemberOf = true;
            if (idl.IndexOf(5) != -1) result.HasPerformedSongs = true;
            if (idl.IndexOf(4) != -1) result.HasSeeAlso = true;
            if (idl.IndexOf(1) != -1) result.HasSimilar = true;
            return result;
        }

        /// <summary>
        /// Collects column 1 of every relation row for the artist and turns that list into flags.
        /// </summary>
        public async Task<HeliumArtistRelations> GetArtistRelationsAsync(int artistId)
        {
            var sql = ArtistViewSqlRepository.GetArtistRelations(Connection.DatabaseType);
            var dbParams = new List<DatabaseParameter>
            {
                new("@artistid", artistId, 0, false)
            };
            var idl = new List<int>();
            using (var con = GetConnection)
            {
                var reader = await ExecuteReaderAsync(sql, con, dbParams);
                await using (reader)
                {
                    while (await reader.ReadAsync()) idl.Add(await DbHelpers.GetDbIntAsync(reader, 1, -1));
                }
            }

            return AggregateArtistRelationResult(idl);
        }

        /// <summary>
        /// Synchronous twin of GetArtistRelationsAsync, reading through GetDbIntSafe.
        /// </summary>
        public HeliumArtistRelations GetArtistRelationsSync(int artistId)
        {
            var sql = ArtistViewSqlRepository.GetArtistRelations(Connection.DatabaseType);
            var dbParams = new List<DatabaseParameter>
            {
                new("@artistid", artistId, 0, false)
            };
            var idl = new List<int>();
            using (var con = GetConnection)
            {
                using (var reader = ExecuteReader(sql, con, dbParams))
                {
                    while (reader.Read()) idl.Add(DbHelpers.GetDbIntSafe(reader, 1));
                }
            }

            return AggregateArtistRelationResult(idl);
        }

        /// <summary>
        /// Returns column 0 of every row matching both the artist and the relation type, in query
        /// order.
        /// </summary>
        public async Task<List<int>> GetArtistsByRelationType(int artistId, HeliumRelationTypes relationType)
        {
            var sql = ArtistViewSqlRepository.GetArtistsByRelationType(Connection.DatabaseType);
            var dbParams = new List<DatabaseParameter>
            {
                new("@artistid", artistId, 0, false),
                new("@relationtype", (int)relationType, 0, false)
            };
            var result = new List<int>();
            using (var con = GetConnection)
            {
                var reader = await ExecuteReaderAsync(sql, con, dbParams);
                await using (reader)
                {
                    while (await reader.ReadAsync()) result.Add(await DbHelpers.GetDbIntAsync(reader, 0, -1));

                    return result;
                }
            }
        }

        /// <summary>
        /// Synchronous twin of GetArtistsByRelationType, reading through GetDbInt.
        /// </summary>
        public List<int> GetArtistsByRelationTypeSync(int artistId, HeliumRelationTypes relationType)
        {
            var sql = ArtistViewSqlRepository.GetArtistsByRelationType(Connection.DatabaseType);
            var dbParams = new List<DatabaseParameter>
            {
                new("@artistid", artistId, 0, false),
                new("@relationtype", (int)relationType, 0, false)
            };
            var result = new List<int>();
            using (var con = GetConnection)
            {
                using (var reader = ExecuteReader(sql, con, dbParams))
                {
                    while (reader.Read()) result.Add(DbHelpers.GetDbInt(reader, 0));

                    return result;
                }
            }
        }

        /// <summary>
        /// Builds a map from artist id to a set of detail ids, so a repeated pair is stored once:
        /// rows (2,30), (2,30), (2,31) give {2:{30,31}}.
        /// </summary>
        public async Task<Dictionary<int, HashSet<int>>> GetAllCrossTracks()
        {
            var sql = ArtistViewSqlRepository.GetAllCrossTracks(Connection.DatabaseType);
            var mapper = new Dictionary<int, HashSet<int>>();
            using (var con = GetConnection)
            {
                var reader = await ExecuteReaderAsync(sql, con);
                await using (reader)
                {
                    while (await reader.ReadAsync())
                    {
                        var artistId = await DbHelpers.GetDbIntAsync(reader, 0, -1);
                        var detailId = await DbHelpers.GetDbIntAsync(reader, 1, -1);
                        if (!mapper.TryGetValue(artistId, out var l))
                        {
                            l = new HashSet<int>();
                            mapper[artistId] = l;
                        }

                        l.Add(detailId);
                    }

                    return mapper;
                }
            }
        }



        /// <summary>
        /// One parameter list is reused: for each key its three values are overwritten and the
        /// statement runs on the shared connection inside one transaction. For {7:4, 9:2} and
        /// userId 1, two updates run, binding (4,7,1) and then (2,9,1). Commit comes only after the
        /// whole loop, so an exception skips it and the finally block only disposes the
        /// transaction.
        /// </summary>
        public async Task UpdateArtistRatings(Dictionary<int, int> artistRatings, int userId)
        {
            var sql = ArtistViewSqlRepository.UpdateArtistRating(Connection.DatabaseType);
            var dbParams = new List<DatabaseParameter>
            {
                new("@rating", 0, 0, false),
                new("@artistid", 0, 0, false),
                new("@userid", 0, 0, false)
            };
            using var con = GetConnection;
            var transaction = DbTransactionHelper.BeginTransactionCompat(con.DatabaseConnection);
            try
            {
                foreach (var artistId in artistRatings.Keys)
                {
                    // Values are set by position: index 0 is the rating, 1 the artist id, 2 the
                    // user id, matching the order of the list above.
                    dbParams[0].Value = artistRatings[artistId];
                    dbParams[1].Value = artistId;
                    dbParams[2].Value = userId;
                    await ExecuteNonQueryUsingSpecificConAsync(sql, con, dbParams, transaction);
                }

                transaction.Commit();
            }
            finally
            {
                transaction.Dispose();
            }
        }

        /// <summary>
        /// Names already present, compared with exact case-sensitive string equality, are skipped,
        /// as are blank or whitespace-only names. The rest are inserted in one transaction that is
        /// committed after the loop.
        /// </summary>
        public async Task CreateMissingCountries(IEnumerable<string> countries)
        {
            var existingCountries = (await CountriesAsync()).Select(x => x.DisplayName).Distinct();
            var list = countries.Where(country => !existingCountries.Contains(country)).ToList();
            var sql = ArtistViewSqlRepository.CreateCountry(Connection.DatabaseType);
            using var con = GetConnection;
            var transaction = DbTransactionHelper.BeginTransactionCompat(con.DatabaseConnection);
            try
            {
                foreach (var country in list)
                    if (!string.IsNullOrWhiteSpace(country))
                    {
                        var dbParams = new List<DatabaseParameter>
                        {
                            new("@country", country, 0, false)
                        };
                        await ExecuteNonQueryUsingSpecificConAsync(sql, con, dbParams, transaction);
                    }

                transaction.Commit();
            }
            finally
            {
                transaction.Dispose();
            }
        }

        /// <summary>
        /// Public single-artist entry point. It deletes and recreates the artist's relations in one
        /// transaction and returns the names to recache: any artists created on the way plus the
        /// artist's own original name.
        /// </summary>
        public async Task<List<string>> UpdateRelationsForArtist(OriginalArtistContents data, IHeliumArtistCache artistCache)
        {
            var artistsToRecache = new List<string>();
            using var con = GetConnection;
            var transaction = DbTransactionHelper.BeginTransactionCompat(con.DatabaseConnection);
            try {
                artistsToRecache.AddRange(await UpdateRelationsForArtist(data, con, transaction, artistCache));
                transaction.Commit();
                return artistsToRecache;
            } finally {
                transaction.Dispose();
            }
        }

        /// <summary>
        /// Runs this one update inside its own transaction, committing only if the statement
        /// completes.
        /// </summary>
        public async Task UpdateSortOrderInTblArtistXDetail(int artistId, string newSortOrder)
        {
            var sql = ArtistViewSqlRepository.UpdateTblArtistXDetailSortOrder(Connection.DatabaseType);
            var dbParams = new List<DatabaseParameter>
            {
                new("@newsortorder", newSortOrder, 0, false),
                new("@artistid", artistId, 0, false)
            };
            using var con = GetConnection;
            var transaction = DbTransactionHelper.BeginTransactionCompat(con.DatabaseConnection);
            try
            {
                await ExecuteNonQueryUsingSpecificConAsync(sql, con, dbParams, transaction);
                transaction.Commit();
            }
            finally
            {
                transaction.Dispose();
            }
        }

        /// <summary>
        /// A HashSet removes duplicate detail ids before the list is built, so the list order is
        /// not guaranteed to follow the query's order.
        /// </summary>
        public async Task<List<int>> GetDetailIdsFromArtistXDetailByArtistId(int artistId)
        {
            var result = new HashSet<int>();
            var sql = ArtistViewSqlRepository.GetDetailIdsFromArtistXDetailByArtistId(Connection.DatabaseType);
            var dbParams = new List<DatabaseParameter>
            {
                new("@artistid", artistId, 0, false)
            };

            using (var con = GetConnection)
            {
                var reader = await ExecuteReaderAsync(sql, con, dbParams);
                await using (reader)
                {
                    while (await reader.ReadAsync())
                    {
                        var x = await DbHelpers.GetDbIntAsync(reader, 0, -1);
                        result.Add(x);
                    }
                    return result.ToList();
                }
            }

        }

        /// <summary>
        /// Works in two phases, each in its own transaction: artist fields are saved and committed
        /// first, then relations are rebuilt. progressTotal is twice the artist count. With 3
        /// artists the callback receives (0,6) to (2,6) in the first phase and (3,6) to (5,6) in
        /// the second, each reported before its artist is processed. The country list is fetched
        /// once and shared by every artist.
        /// </summary>
        public async Task<List<string>> SaveAllArtistChanges(List<OriginalArtistContents> artists, IHeliumArtistCache artistCache, Action<int, int> progressAction)
        {
            var countries = await CountriesAsync();
            var progressTotal = artists.Count * 2;
            var progressCurrent = await InternalSaveArtistChanges(artists, countries, progressAction, progressTotal);
            return await InternalUpdateRelationsSaveArtist(artists, progressAction, artistCache, progressCurrent, progressTotal);
        }

        /// <summary>
        /// Returns the number of artists processed, which the relation phase uses as its starting
        /// progress value.
        /// </summary>
        private async Task<int> InternalSaveArtistChanges(List<OriginalArtistContents> artists, List<HeliumCountry> countries, Action<int, int> progressAction, int progressTotal)
        {
            var progressCurrent = 0;
            using var con = GetConnection;
            var transaction = DbTransactionHelper.BeginTransactionCompat(con.DatabaseConnection);
            try {
                foreach (var artist in artists)
                {
                    // progressAction may be null; the null-conditional call then skips it.
                    progressAction?.Invoke(progressCurrent, progressTotal);
                    progressCurrent += 1;
                    await SaveArtistChange(artist, con, transaction, countries);
                }
                transaction.Commit();
                return progressCurrent;
            } finally {
                transaction.Dispose();
            }
        }

        /// <summary>
        /// The recache names of every artist are concatenated, so the same name can appear more
        /// than once.
        /// </summary>
        private async Task<List<string>> InternalUpdateRelationsSaveArtist(List<OriginalArtistContents> artists, Action<int, int> progressAction, IHeliumArtistCache artistCache, int initialProgress, int progressTotal)
        {
            var artistsToRecache = new List<string>();
            var progressCurrent = initialProgress;
            using var con = GetConnection;
            var transaction = DbTransactionHelper.BeginTransactionCompat(con.DatabaseConnection);
            try {
                foreach (var artist in artists)
                {
                    progressAction?.Invoke(progressCurrent, progressTotal);
                    progressCurrent += 1;
                    var artistsRel = await UpdateRelationsForArtist(artist, con, transaction, artistCache);
                    artistsToRecache.AddRange(artistsRel);
                }
                transaction.Commit();
                return artistsToRecache;
            } finally {
                transaction.Dispose();
            }
        }

        /// <summary>
        /// The biography is cut to 65534 characters on the passed object. The country is matched
        /// against the preloaded list by display name, ignoring case under the current culture, and
        /// no match binds NULL. IsGroup is inverted into the isartist flag.
        /// </summary>
        private async Task SaveArtistChange(OriginalArtistContents artist, Connection con, IDbTransaction transaction, List<HeliumCountry> countries)
        {
            if (artist.Biography?.Length > 65534)
                artist.Biography = artist.Biography.Substring(0, 65534);
            var sql = ArtistViewSqlRepository.UpdateArtistInfoWithPicture(Connection.DatabaseType);
            var country = countries.FirstOrDefault(x =>
                x.DisplayName.Equals(artist.Country, StringComparison.CurrentCultureIgnoreCase));
            var dbParams = new List<DatabaseParameter>
            {
                new("@artistid", artist.OriginalArtistId, 0, false),
                new("@biography", DbHelpers.EmptyStr(artist.Biography), 0, false),
                new("@formed", artist.Formed, 0, false),
                new("@disbanded", artist.Disbanded, 0, false),
                new("@artisturl", DbHelpers.EmptyStr(LimitedString(artist.ArtistUrl, 255)), 0, false),
                new("@bornname", DbHelpers.EmptyStr(LimitedString(artist.BornName, 127)), 0, false),
                new("@formeddate", DbHelpers.EmptyStr(artist.FormedDate), 0, false),
                new("@disbandeddate", DbHelpers.EmptyStr(artist.DisbandedDate), 0, false),
                new("@artistsortorder", DbHelpers.EmptyStr(LimitedString(artist.SortOrder, 255)), 0, false),
                new("@isartist", !artist.IsGroup ? 1 : 0, 0, false),
                new("@artistpicturepath", DbHelpers.EmptyStr(artist.ImageSource), 0, false),
                new("@hasbiography", !string.IsNullOrEmpty(artist.Biography) ? 1 : 0, 0, false),
                country == null
                    ? new DatabaseParameter("@countryid", DBNull.Value)
                    : new DatabaseParameter("@countryid", country.Id)
            };

            await ExecuteNonQueryUsingSpecificConAsync(sql, con, dbParams, transaction);
            // A non-blank Discogs id is stored twice, under the DiscogsArtistId and
            // DownloadedArtist id types, both pointing at the same artist id with the same value.
            if (!string.IsNullOrWhiteSpace(artist.DiscogsArtistId))
            {
                IdReferenceItem item = new(PluginExternalIds.DiscogsArtistId, artist.OriginalArtistId,
                    artist.DiscogsArtistId);
                await UpdateIdReference(item, con, transaction);
                item = new IdReferenceItem(PluginExternalIds.DownloadedArtist, artist.OriginalArtistId,
                    artist.DiscogsArtistId);
                await UpdateIdReference(item, con, transaction);
            }
        }

        /// <summary>
        /// Works as a replace: an empty value writes nothing. Otherwise the rows for this id type
        /// and reference are deleted before the new row is inserted, all within the caller's
        /// transaction.
        /// </summary>
        private async Task UpdateIdReference(IdReferenceItem item, Connection con, IDbTransaction transaction)
        {
            if (string.IsNullOrEmpty(item.Value)) return;
            await InternalDeleteFromTblId(item, con, transaction);
            await InternalCreateTblId(item, con, transaction);
        }

        private async Task InternalDeleteFromTblId(IdReferenceItem item, Connection con, IDbTransaction transaction)
        {
            var sql = ArtistViewSqlRepository.DeleteFromTblId(Connection.DatabaseType);
            var dbParams = new List<DatabaseParameter>
            {
                new("@idtype", (int)item.IdType, 0, false),
                new("@referenceid", item.ReferenceId, 0, false)
            };
            await ExecuteNonQueryUsingSpecificConAsync(sql, con, dbParams, transaction);
        }

        private async Task InternalCreateTblId(IdReferenceItem item, Connection con, IDbTransaction transaction)
        {
            // NUL characters are removed from the value before it is bound.
            var value = item.Value.Replace("\0", string.Empty);
            var sql = ArtistViewSqlRepository.CreateTblId(Connection.DatabaseType);
            var dbParams = new List<DatabaseParameter>
            {
                new("@idtype", (int)item.IdType, 0, false),
                new("@id", value, 0, false),
                new("@referenceid", item.ReferenceId, 0, false)
            };
            await ExecuteNonQueryUsingSpecificConAsync(sql, con, dbParams, transaction);
        }


        /// <summary>
        /// The delete has to run first, so that the recreated rows replace the old ones instead of
        /// adding to them. The artist's original name is added to the names returned by the
        /// creation step.
        /// </summary>
        private async Task<List<string>> UpdateRelationsForArtist(OriginalArtistContents artist, Connection con, IDbTransaction transaction, IHeliumArtistCache artistCache)
        {
            await DeleteRelationsForArtist(artist, con, transaction);
            var l = await CreateArtistRelationsAsync(artist, con, transaction, artistCache);
            l.Add(artist.OriginalArtistName);
            return l;
        }

        /// <summary>
        /// Clears the eight relation kinds that CreateArtistRelationsAsync rebuilds, with the same
        /// forward and reverse pairing. PerformedSongsBy has no reverse, so only the artist's own
        /// rows of that type are removed.
        /// </summary>
        private async Task DeleteRelationsForArtist(OriginalArtistContents artist, Connection con, IDbTransaction transaction)
        {
            await DeleteRelationsAsyncTrans(artist.OriginalArtistId, HeliumRelationTypes.Similar, HeliumRelationTypes.Similar, con, transaction);
            await DeleteRelationsAsyncTrans(artist.OriginalArtistId, HeliumRelationTypes.InfluencedBy, HeliumRelationTypes.Followers, con, transaction);
            await DeleteRelationsAsyncTrans(artist.OriginalArtistId, HeliumRelationTypes.Followers, HeliumRelationTypes.InfluencedBy, con, transaction);
            await DeleteRelationsAsyncTrans(artist.OriginalArtistId, HeliumRelationTypes.SeeAlso, HeliumRelationTypes.SeeAlso, con, transaction);
            await DeleteRelationsAsyncTrans(artist.OriginalArtistId, HeliumRelationTypes.PerformedSongsBy, HeliumRelationTypes.None, con, transaction);
            await DeleteRelationsAsyncTrans(artist.OriginalArtistId, HeliumRelationTypes.GroupMembers, HeliumRelationTypes.MemberOf, con, transaction);
            await DeleteRelationsAsyncTrans(artist.OriginalArtistId, HeliumRelationTypes.MemberOf, HeliumRelationTypes.GroupMembers, con, transaction);
            await DeleteRelationsAsyncTrans(artist.OriginalArtistId, HeliumRelationTypes.Aka, HeliumRelationTypes.Aka, con, transaction);
        }

        /// <summary>
        /// Transactional counterpart of DeleteRelationsAsync: the same two SQL variants, run on the
        /// caller's connection and transaction.
        /// </summary>
        private async Task DeleteRelationsAsyncTrans(int artistId, HeliumRelationTypes relation1, HeliumRelationTypes relation2, Connection con, IDbTransaction transaction)
        {
            if (relation2 != HeliumRelationTypes.None)
            {
                var sql = ArtistViewSqlRepository.DeleteRelationsByType(Connection.DatabaseType);
                var dbParams = new List<DatabaseParameter>
                {
                    new("@artistid", artistId, 0, false),
                    new("@relation1", (int)relation1, 0, false),
                    new("@relatedartist", artistId, 0, false),
                    new("@relation2", (int)relation2, 0, false)
                };
                await ExecuteNonQueryUsingSpecificConAsync(sql, con, dbParams, transaction);
            }
            else
            {
                var sql = ArtistViewSqlRepository.DeleteRelationsByTypeSingle(Connection.DatabaseType);
                var dbParams = new List<DatabaseParameter>
                {
                    new("@artistid", artistId, 0, false),
                    new("@relation", (int)relation1, 0, false)
                };
                await ExecuteNonQueryUsingSpecificConAsync(sql, con, dbParams, transaction);
            }
        }

        /// <summary>
        /// Builds eight holders with the same order and pairing as DeleteRelationsForArtist, and
        /// returns the names of every artist created while adding their relations.
        /// </summary>
        private async Task<List<string>> CreateArtistRelationsAsync(OriginalArtistContents artist, Connection con, IDbTransaction transaction, IHeliumArtistCache artistCache)
        {
            List<RelationsHolder> relationsHolders =
            [
                new(artist.OriginalArtistId, artist.Similar, HeliumRelationTypes.Similar, HeliumRelationTypes.Similar),
                new(artist.OriginalArtistId, artist.InfluencedBy, HeliumRelationTypes.InfluencedBy, HeliumRelationTypes.Followers),
                new(artist.OriginalArtistId, artist.Followers, HeliumRelationTypes.Followers, HeliumRelationTypes.InfluencedBy),
                new(artist.OriginalArtistId, artist.SeeAlso, HeliumRelationTypes.SeeAlso, HeliumRelationTypes.SeeAlso),
                new(artist.OriginalArtistId, artist.Performed, HeliumRelationTypes.PerformedSongsBy, HeliumRelationTypes.None),
                new(artist.OriginalArtistId, artist.GroupMembers, HeliumRelationTypes.GroupMembers, HeliumRelationTypes.MemberOf),
                new(artist.OriginalArtistId, artist.MemberOf, HeliumRelationTypes.MemberOf, HeliumRelationTypes.GroupMembers),
                new(artist.OriginalArtistId, artist.Aka, HeliumRelationTypes.Aka, HeliumRelationTypes.Aka)
            ];
            var newArtists = new List<string>();
            foreach (var relationsHolder in relationsHolders)
            {
                // Splitting uses Environment.NewLine, so names must be separated by the platform's
                // newline sequence. Empty pieces are passed on and skipped by AddArtistRelation.
                var content = relationsHolder.Content.Split(Environment.NewLine, StringSplitOptions.None);
                foreach (var s in content)
                {
                    var l = await AddArtistRelation(relationsHolder.ArtistId, s, relationsHolder.Relation1,
                        relationsHolder.Relation2, artistCache, con, transaction);
                    newArtists.AddRange(l);
                }
            }

            return newArtists;
        }

        /// <summary>
        /// Resolves the name through the cache, ignoring case. An unknown name is recorded for
        /// recaching and created inside the current transaction, and the relation is then written
        /// if the id is not -1.
        /// </summary>
        private async Task<List<string>> AddArtistRelation(int artistId, string memberName, HeliumRelationTypes relation1, HeliumRelationTypes relation2, IHeliumArtistCache artistCache, Connection con, IDbTransaction transaction)
        {
            var newArtists = new List<string>();
            if (string.IsNullOrWhiteSpace(memberName)) return newArtists;
            var memberId = ArtistIdByNameFromCache(memberName, artistCache);
            if (memberId == -1)
            {
                newArtists.Add(memberName);
                memberId = await CreateArtistAsyncExactConnection(memberName, con, transaction);
            }

            if (memberId != -1) await AddRelationAsyncTrans(artistId, memberId, relation1, relation2, con, transaction);
            return newArtists;
        }

        /// <summary>
        /// Writes the forward row and, unless relation2 is None, the mirrored row. Errors are
        /// logged, except DatabaseConstraintException, which the filter lets through to the
        /// caller's try/finally, so the enclosing Commit is not reached.
        /// </summary>
        private async Task AddRelationAsyncTrans(int artistId, int memberId, HeliumRelationTypes relation1, HeliumRelationTypes relation2, Connection con, IDbTransaction transaction)
        {
            try
            {
                var sql = ArtistViewSqlRepository.CreateGroupMember(Connection.DatabaseType);
                var dbParams = new List<DatabaseParameter>
                {
                    new("@artistid", artistId, 0, false),
                    new("@memberid", memberId, 0, false),
                    new("@relation", (int)relation1, 0, false)
                };
                await ExecuteNonQueryUsingSpecificConAsync(sql, con, dbParams, transaction);
                if (relation2 != HeliumRelationTypes.None)
                {
                    dbParams = new List<DatabaseParameter>(3)
                    {
                        new("@artistid", memberId, 0, false),
                        new("@memberid", artistId, 0, false),
                        new("@relation", (int)relation2, 0, false)
                    };
                    await ExecuteNonQueryUsingSpecificConAsync(sql, con, dbParams, transaction);
                }
            }
            catch (Exception e) when (e is not DatabaseConstraintException)
            {
                Log.Warning("Error adding relation: " + e.Message);
            }

        }

        /// <summary>
        /// Names longer than 255 characters are cut, so a 300-character name becomes its first 254
        /// characters. The artist is inserted, its id is read back by that name on the same
        /// connection and transaction where the row was written, and a zero rating row is added for
        /// each known user.
        /// </summary>
        private async Task<int> CreateArtistAsyncExactConnection(string name, Connection con, IDbTransaction transaction)
        {
            if (name.Length > 255) name = name.Substring(0, 254);
            await InternalCreateArtist(con, transaction, name);
            var id = await GetArtistIdAsync(name, con, transaction);
            await InternalCreateArtistRatings(con, transaction, id);
            return id;
        }

        private async Task InternalCreateArtist(Connection con, IDbTransaction transaction, string name)
        {
            var sql = ArtistViewSqlRepository.CreateArtist(Connection.DatabaseType);
            var dbParams = new List<DatabaseParameter>
            {
                new("@artistname", name, 0, false),
                new("@artistsortorder", name, 0, false)
            };
            await ExecuteNonQueryUsingSpecificConAsync(sql, con, dbParams, transaction);
        }

        /// <summary>
        /// Inserts one rating row with value 0 for each user in the user manager; with no users,
        /// nothing is inserted.
        /// </summary>
        private async Task InternalCreateArtistRatings(Connection con, IDbTransaction transaction, int artistId)
        {
            var sql = ArtistViewSqlRepository.CreateArtistRating(Connection.DatabaseType);
            foreach (var tagUser in HeliumGlobal.Instance.UserManager.Users)
            {
                var dbParams = new List<DatabaseParameter>
                {
                    new("@artistid", artistId, 0, false),
                    new("@userid", tagUser.UserId, 0, false),
                    new("@rating", 0, 0, false)
                };
                await ExecuteNonQueryUsingSpecificConAsync(sql, con, dbParams, transaction);
            }
        }

        /// <summary>
        /// Uses the passed connection and its database type, so the lookup can run inside the
        /// caller's transaction. transaction may be null, as it is when called from
        /// CreateArtistAsync.
        /// </summary>
        private async Task<int> GetArtistIdAsync(string artist, Connection con, IDbTransaction? transaction = null)
        {
            var sql = ArtistViewSqlRepository.GetArtistId(con.DatabaseType);
            var dbParams = new List<DatabaseParameter>
            {
                new("@name", artist)
            };
            return await ExecuteScalarAsync<int>(sql, con.DatabaseConnection, con.DatabaseType, transaction, dbParams, 0);
        }

        /// <summary>
        /// Returns the id of the cached artist whose name matches, ignoring case under the current
        /// culture, or -1 when none matches.
        /// </summary>
        private static int ArtistIdByNameFromCache(string name, IHeliumArtistCache artistCache)
        {
            var x = artistCache.GetItemByExpression(x => x.Value.ArtistName.Equals(name, StringComparison.CurrentCultureIgnoreCase));
            return x == null ? -1 : x.ArtistId;
        }
    }
}
