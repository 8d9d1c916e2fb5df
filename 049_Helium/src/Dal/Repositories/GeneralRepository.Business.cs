/*
 * Part of the desktop's general repository, holding small database jobs that run on the
 * repository's one connection: start-up repairs and housekeeping, country and web radio upkeep,
 * user avatars, stored external ids, the genre caches and column length limits. Most reads drain a
 * reader into a list or dictionary and dispose it before any write runs, so no reader is still
 * open when the next statement goes to the connection. The private ExecuteScalar overload opens
 * the connection when it is closed before it runs. The Task-returning methods run the same
 * synchronous calls on the thread pool through Task.Run, so their callers do not block.
 */
using System.Collections.Generic;
using System.Data.Common;
using System.Threading.Tasks;
using BrateRix.Abstractions.Entities.Enums;
using Helium.App.Models.Types;
using Helium.App.Dal.Interfaces;
using Helium.App.Dal.Repositories;
using Helium.App.Models;
using Helium.App.Models.Classes;
using Helium.Abstractions.Types;
using Helium.Abstractions.Types;
using Helium.Abstractions.Interfaces;
using Helium.App.Dal;
using Helium.App.Dal.Repositories.Sql;
using Helium.Core.Utils;
using IConnection = Helium.Dal.Core.Abstractions.Interfaces.IConnection;

namespace Helium.Dal.Repositories
{
    public partial class GeneralRepository
    {
        /// <summary>
        /// With the connection settings, log and query builder of the desktop's database business.
        /// </summary>
        public GeneralRepository(IConnection connection, IExtendedLogging extendedLogging, IConnectionProps connectionProps, IImLog log,
            IFromGenerator fromGenerator) : base(connection, log, extendedLogging, connectionProps, fromGenerator)
        {
        }

        /// <summary>
        /// On PostgreSQL, sets each table's id sequence past the highest id it holds, so that rows
        /// written with their ids (import, restore) do not make the next insert collide. The tables and
        /// columns come from the database's own catalog. Other engines keep their counters themselves.
        /// </summary>
        public void FixPostgreIterator()
        {
            // Only PostgreSQL is handled here; on any other engine the method returns without
            // touching the database.
            if (Connection.DatabaseType != DatabaseTypes.PostgreSQL)
                return;

            // The catalog query finds every column of the current schema whose default calls
            // nextval (serial columns) or that is an identity column, giving one table and column
            // pair per row.
            const string sql = "SELECT table_name, column_name FROM information_schema.columns " +
                               "WHERE table_schema = current_schema() AND (column_default LIKE 'nextval(%' OR is_identity = 'YES')";
            // All pairs are read into this list first, so the catalog reader is disposed before
            // any setval statement runs.
            var columns = new List<(string Table, string Column)>();
            using (var reader = ExecuteReader(sql))
            {
                while (reader.Read())
                {
                    columns.Add((reader.GetDbString(0), reader.GetDbString(1)));
                }
            }

            foreach (var (table, column) in columns)
            {
                // With is_called false, the next nextval returns exactly the value set. For
                // example, a table whose highest id is 41 gets 42, and an empty table gets
                // COALESCE(NULL, 0) + 1 = 1. The table name is double-quoted both inside
                // pg_get_serial_sequence and in the FROM, so mixed-case names resolve as stored.
                ExecuteNonQuery($"SELECT setval(pg_get_serial_sequence('\"{table}\"', '{column}'), " +
                                $"COALESCE((SELECT MAX(\"{column}\") FROM \"{table}\"), 0) + 1, false)");
            }
        }
    
        /// <summary>
        /// The distinct non-empty values of one column of a table, sorted (e.g. the studios or publishers for the
        /// content lists). The table and column are the program's own names, not user input.
        /// </summary>
        public List<string> GetUniqueTableData(string table, string field)
        {
            var result = new List<string>();
            // The table and column names are placed into the SQL text as given. Null and empty
            // values are filtered out, DISTINCT removes repeats, and the order is the database's
            // sort order for that column.
            using (var reader = ExecuteReader($"SELECT DISTINCT {field} FROM {table} WHERE {field} IS NOT NULL AND {field} <> '' ORDER BY {field}"))
            {
                while (reader.Read())
                {
                    result.Add(reader.GetDbString(0));
                }
            }

            return result;
        }

        /// <summary>
        /// Resets the release type 255 of tracks and albums to 0.
        /// </summary>
        public void HouseKeepReleaseTypes()
        {
            // Tracks are reset first and albums second, each with its own statement and no
            // parameters.
            ExecuteNonQuery(GeneralSqlRepository.HousekeepDetailReleaseType());
            ExecuteNonQuery(GeneralSqlRepository.HousekeepAlbumReleaseType());
        }

        /// <summary>
        /// Drops settings rows without a key, which no lookup by key can reach.
        /// </summary>
        public void HouseKeepNullSettingKeys()
        {
            ExecuteNonQuery(GeneralSqlRepository.DeleteSettingKeysThatAreNull());
        }
    
        /// <summary>
        /// Albums that no artist is mapped to get the artist named by their album artist (start-up repair); an album
        /// whose album artist is not in the library stays as it is.
        /// </summary>
        public void RepairArtistAlbum()
        {
            // Artist names are keyed without regard to case, so "Abba" and "ABBA" share one entry
            // and the id read last wins. Rows with a null or empty name are skipped, so an album
            // artist can never match on an empty name.
            var artists = new Dictionary<string, int>(System.StringComparer.OrdinalIgnoreCase);
            using (var reader = ExecuteReader(GeneralSqlRepository.GetAllArtists()))
            {
                while (reader.Read())
                {
                    var name = reader.GetDbString(1);
                    if (!string.IsNullOrEmpty(name))
                        artists[name] = reader.GetDbInt(0);
                }
            }

            // These are the ids of albums that already have at least one artist mapping. Such
            // albums are left alone below.
            var mappedAlbums = new HashSet<int>();
            using (var reader = ExecuteReader(GeneralSqlRepository.GetAlbumXArtistForRepairArtist()))
            {
                while (reader.Read())
                    mappedAlbums.Add(reader.GetDbInt(0));
            }

            // The albums and their album artist text are all read before the first insert, so the
            // reader is closed while the mappings are written.
            var albums = new List<(int AlbumId, string AlbumArtist)>();
            using (var reader = ExecuteReader(GeneralSqlRepository.GetAlbumsForRepairArtist()))
            {
                while (reader.Read())
                    albums.Add((reader.GetDbInt(0), reader.GetDbString(1)));
            }

            foreach (var album in albums)
            {
                // An album is skipped when it is already mapped, when it has no album artist text,
                // or when that text matches no artist name. For example, album 12 with album
                // artist "abba" and no mapping gets artist 7 when "ABBA" holds id 7.
                if (mappedAlbums.Contains(album.AlbumId) || string.IsNullOrEmpty(album.AlbumArtist) ||
                    !artists.TryGetValue(album.AlbumArtist, out var artistId))
                    continue;

                // Each new mapping is written with position 0 and an empty command, one insert per
                // repaired album.
                ExecNonQuery(GeneralSqlRepository.CreateArtistsForRepairArtists(), new List<DatabaseParameter>
                {
                    new DatabaseParameter("@artistid", artistId),
                    new DatabaseParameter("@albumid", album.AlbumId),
                    new DatabaseParameter("@order", 0),
                    new DatabaseParameter("@command", string.Empty)
                });
            }
        }

        public List<CountryDto> GetCountries()
        {
            var result = new List<CountryDto>();
            using (var reader = ExecuteReader(GeneralSqlRepository.GetCountries()))
            {
                while (reader.Read())
                {
                    // Column 0 is the country id and column 1 its name.
                    result.Add(new CountryDto(reader.GetDbInt(0), reader.GetDbString(1)));
                }
            }

            return result;
        }

        /// <summary>
        /// Adds the country and returns its id.
        /// </summary>
        public int AddCountry(string country)
        {
            var parameters = new List<DatabaseParameter> { new DatabaseParameter("@country", country) };
            ExecNonQuery(GeneralSqlRepository.AddCountry(), parameters);
            // The new id is looked up after the insert, using the same @country parameter list as
            // the insert.
            return ExecuteScalar<int>(GeneralSqlRepository.GetCountryId(), Connection.DatabaseConnection, Connection.DatabaseType, null, parameters);
        }

        public void UpdateCountry(string country, int countryId)
        {
            ExecNonQuery(GeneralSqlRepository.UpdateCountry(),
                new List<DatabaseParameter> { new DatabaseParameter("@country", country), new DatabaseParameter("@countryid", countryId) });
        }

        /// <summary>
        /// Takes the country off its artists and labels (in the library and in the caches), then deletes it.
        /// </summary>
        public void DeleteCountry(int countryId, IHeliumArtistCache artistCache, IHeliumLabelCache labelCache)
        {
            // One parameter list carries @countryid through all five statements that follow.
            var parameters = new List<DatabaseParameter> { new DatabaseParameter("@countryid", countryId) };
            // The artists and labels that hold the country are read before the statements that
            // take it off them run. These ids are what the cache updates at the end work from.
            var artistIds = ReadIds(GeneralSqlRepository.GetAffectedArtists(), parameters);
            var labelIds = ReadIds(GeneralSqlRepository.GetAffectedLabels(), parameters);
            ExecNonQuery(GeneralSqlRepository.RemoveCountryFromArtists(), parameters);
            ExecNonQuery(GeneralSqlRepository.RemoveCountryFromLabels(), parameters);
            // The country row itself is deleted last, after no artist or label refers to it any
            // more.
            ExecNonQuery(GeneralSqlRepository.DeleteCountry(), parameters);

            foreach (var id in artistIds)
            {
                // Either cache may be null. An id whose item is not in the cache is skipped, so
                // only cached items are changed in memory.
                var artist = artistCache?.GetById(id);
                if (artist != null)
                {
                    artist.CountryId = 0;
                    artist.Country = string.Empty;
                }
            }

            foreach (var id in labelIds)
            {
                var label = labelCache?.GetById(id);
                if (label != null)
                {
                    label.CountryId = 0;
                    label.Country = string.Empty;
                }
            }
        }

        /// <summary>
        /// Reads the first column of each row as an int, with the given parameters, and closes the
        /// reader before returning.
        /// </summary>
        private List<int> ReadIds(string sql, List<DatabaseParameter> parameters)
        {
            var result = new List<int>();
            using (var reader = ExecuteReader(sql, Connection, parameters))
            {
                while (reader.Read())
                {
                    result.Add(reader.GetDbInt(0));
                }
            }

            return result;
        }

        /// <summary>The web radio channels of the library (address, title, id).</summary>
        public List<WebRadioChannel> GetWebRadioChannels()
        {
            var result = new List<WebRadioChannel>();
            // The query takes no parameters, so an empty list is passed.
            using (var reader = ExecuteReader(GeneralSqlRepository.GetWebRadioChannels(), Connection, new List<DatabaseParameter>()))
            {
                while (reader.Read())
                {
                    result.Add(new WebRadioChannel { Url = reader.GetDbString(0), Title = reader.GetDbString(1), Id = reader.GetDbInt(2) });
                }
            }

            return result;
        }

        public void AddNewWebRadioChannel(WebRadioChannel channel)
        {
            // A new channel is stored for the active user held by HeliumGlobal.Instance, not for
            // any user id on the channel.
            ExecNonQuery(GeneralSqlRepository.AddWebRadioChannel(), new List<DatabaseParameter>
            {
                new DatabaseParameter("@address", channel.Url), new DatabaseParameter("@title", channel.Title),
                new DatabaseParameter("@userid", HeliumGlobal.Instance.ActiveUserId)
            });
        }

        public void UpdateWebRadioChannel(WebRadioChannel channel)
        {
            ExecNonQuery(GeneralSqlRepository.UpdateWebRadioChannel(), new List<DatabaseParameter>
            {
                new DatabaseParameter("@address", channel.Url), new DatabaseParameter("@title", channel.Title),
                new DatabaseParameter("@id", channel.Id)
            });
        }

        public void DeleteWebRadioChannel(WebRadioChannel channel)
        {
            ExecNonQuery(GeneralSqlRepository.DeleteWebRadioChannel(), new List<DatabaseParameter> { new DatabaseParameter("@id", channel.Id) });
        }
    
        public bool UserHasAvatar(int userId)
        {
            // The SQL text depends on the database type, and any count above 0 means the user has
            // an avatar.
            return ExecuteScalar<int>(GeneralSqlRepository.UserHasAvatarSql(Connection.DatabaseType), UserParameter(userId)) > 0;
        }

        /// <summary>
        /// The user's avatar image bytes; null when there is none.
        /// </summary>
        public byte[] GetUserAvatar(int userId)
        {
            return ExecuteScalar<byte[]>(GeneralSqlRepository.GetAvatarSql(Connection.DatabaseType), UserParameter(userId));
        }

        public void UploadAvatar(byte[] avatar, int userId)
        {
            // The parameter list holds @userid, and the image bytes are added to it as @Img.
            var parameters = UserParameter(userId);
            parameters.Add(new DatabaseParameter("@Img", avatar));
            ExecNonQuery(GeneralSqlRepository.InsertAvatarSql(Connection.DatabaseType), parameters);
        }

        public void RemoveAvatar(int userId)
        {
            ExecNonQuery(GeneralSqlRepository.DeleteAvatarSql(), UserParameter(userId));
        }

        private static List<DatabaseParameter> UserParameter(int userId) =>
            new List<DatabaseParameter> { new DatabaseParameter("@userid", userId) };

        /// <summary>
        /// Wraps the base ExecuteScalar for this connection and its database type, first making
        /// sure the connection is open.
        /// </summary>
        private T ExecuteScalar<T>(string sql, List<DatabaseParameter> parameters)
        {
            EnsureOpen();
            return ExecuteScalar<T>(sql, Connection.DatabaseConnection, Connection.DatabaseType, null, parameters);
        }

        private void EnsureOpen()
        {
            // The connection is opened only when its state is exactly Closed; any other state is
            // left as it is.
            if (Connection.DatabaseConnection.State == System.Data.ConnectionState.Closed)
                Connection.DatabaseConnection.Open();
        }

        /// <summary>
        /// The external id (of the given kind) stored for an artist, album or track; null when there is none.
        /// </summary>
        public Task<string> GetIdItemAsync(int idType, int referenceId)
        {
            // The synchronous scalar query runs on the thread pool. The result is null when no id
            // of that kind is stored for the item.
            return Task.Run(() => ExecuteScalar<string>(GeneralSqlRepository.GetIdByType(), new List<DatabaseParameter>
            {
                new DatabaseParameter("@idtype", idType), new DatabaseParameter("@refid", referenceId)
            }));
        }

        /// <summary>
        /// The stored ids of one kind by the id of what they refer to.
        /// </summary>
        public Task<Dictionary<int, string>> GetIdItemsForType(PluginExternalIds idType)
        {
            return Task.Run(() =>
            {
                var result = new Dictionary<int, string>();
                EnsureOpen();
                using (var reader = ExecuteReader(GeneralSqlRepository.GetIdItemsForType(), Connection,
                           new List<DatabaseParameter> { new DatabaseParameter("@idtype", (int)idType) }))
                {
                    while (reader.Read())
                    {
                        // Column 1, the reference id, is the key and column 0, the stored id, is
                        // the value. If two rows share a reference id, the later row overwrites
                        // the earlier one.
                        result[reader.GetDbInt(1)] = reader.GetDbString(0);
                    }
                }

                return result;
            });
        }

        /// <summary>
        /// Replaces the id of that kind stored for the item with the given value.
        /// </summary>
        public Task UpdateIdReference(IdReferenceItem item) => UpdateIdReferences(new List<IdReferenceItem> { item });

        public Task UpdateIdReferences(List<IdReferenceItem> items)
        {
            return Task.Run(() =>
            {
                // Each item runs a delete and then an insert with the same three parameters, so an
                // item ends with the one given value for that kind. Items are handled in list
                // order, each as separate statements.
                foreach (var item in items)
                {
                    var parameters = new List<DatabaseParameter>
                    {
                        new DatabaseParameter("@idtype", (int)item.IdType), new DatabaseParameter("@refid", item.ReferenceId),
                        new DatabaseParameter("@id", item.Value)
                    };
                    ExecNonQuery(GeneralSqlRepository.DropId(), parameters);
                    ExecNonQuery(GeneralSqlRepository.CreateId(), parameters);
                }
            });
        }
    
        /// <summary>
        /// Reloads the genre and genre style caches from the library.
        /// </summary>
        public Task UpdateGenreCacheAsync(IHeliumGenreCache genreCache, IHeliumGenreStyleCache genreStyleCache)
        {
            return Task.Run(() =>
            {
                // The cache is cleared before the genres are read back, so it holds only part of
                // its entries while the reader runs. Each genre is added under its id together
                // with its style id.
                genreCache.Clear();
                using (var reader = ExecuteReader(GeneralSqlRepository.GetGenres()))
                {
                    while (reader.Read())
                    {
                        var genre = new HeliumGenre { Id = reader.GetDbInt(0), Genre = reader.GetDbString(1), StyleId = reader.GetDbInt(2) };
                        genreCache.Add(genre.Id, genre);
                    }
                }

                // The style cache is cleared and refilled only after the genre reader has been
                // disposed.
                genreStyleCache.Clear();
                using (var reader = ExecuteReader(GeneralSqlRepository.GetStyles()))
                {
                    while (reader.Read())
                    {
                        var style = new HeliumStyle { Id = reader.GetDbInt(0), Style = reader.GetDbString(1) };
                        genreStyleCache.Add(style.Id, style);
                    }
                }
            });
        }

        /// <summary>
        /// The declared length of each text column of tracks (tblDetail) the engine reports; the adding code cuts
        /// values to it.
        /// </summary>
        public Dictionary<string, int> PopulateDetailConstraints() => ColumnSizes(GeneralSqlRepository.GetDetailConstraints());

        public Dictionary<string, int> PopulateAlbumConstraints() => ColumnSizes(GeneralSqlRepository.GetAlbumConstraints());

        private Dictionary<string, int> ColumnSizes(string sql)
        {
            // Column names are matched without regard to case, so callers can look them up in any
            // case.
            var result = new Dictionary<string, int>(System.StringComparer.InvariantCultureIgnoreCase);
            using (var reader = ExecuteReader(sql))
            {
                foreach (var column in reader.GetColumnSchema())
                {
                    // Only string columns whose reported size is above 0 and below int.MaxValue
                    // are kept. A column with no size, a size of 0 or a size of int.MaxValue is
                    // left out, so no length limit is applied to it.
                    if (column.DataType == typeof(string) && column.ColumnSize is > 0 and < int.MaxValue)
                        result[column.ColumnName] = column.ColumnSize.Value;
                }
            }

            return result;
        }
    }
}
