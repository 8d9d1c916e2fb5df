/*
 * Keeps genre names mapped to ids in a dictionary and creates missing genres in the database.
 * Populate or PopulateAsync clears the dictionary and reloads it from
 * GenreSqlRepository.GetGenres, after which lookups are served from the cache; GetGenreId and the
 * CreateGenre paths insert a row, read its id back by name on the same connection and transaction,
 * and add it to the cache. RemoveOrphanedGenres deletes rows and then reloads the whole cache.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Threading.Tasks;
using Helium.Abstractions.Interfaces;
using Helium.Abstractions.Types;
using Helium.Dal.Core.Abstractions.Interfaces;
using Helium.Dal.Core.Repositories.Base;
using Helium.Dal.Core.Repositories.Sql;
using IConnection = Helium.Dal.Core.Abstractions.Interfaces.IConnection;

namespace Helium.Dal.Core.Repositories
{
    /// <summary>
    /// Genre ids by name, cached after Populate; a genre not found is created. The SQL is
    /// GenreSqlRepository's, with the name as a parameter.
    /// </summary>
    public class GenreRepository : RepositoryBase, IGenreRepository, Helium.Abstractions.Interfaces.Dal.IGenreRepository
    {
        /// <summary>
        /// Keys compare ignoring case under the invariant culture, so "Rock" and "rock" share one
        /// entry.
        /// </summary>
        private readonly Dictionary<string, int> _genres = new Dictionary<string, int>(StringComparer.InvariantCultureIgnoreCase);

        public GenreRepository(IConnection connection, IImLog log, IExtendedLogging extendedLogging) : base(connection, log, extendedLogging)
        {
        }

        public bool IsPopulated { get; private set; }

        public void Populate()
        {
            _genres.Clear();
            using (var connection = GetConnection)
            using (var reader = ExecuteReader(GenreSqlRepository.GetGenres(), connection))
            {
                while (reader.Read())
                {
                    // Column 0 is the id and column 1 the name; a null name becomes the empty key,
                    // and when two names differ only in case the later row wins.
                    _genres[GetDbString(reader, 1, "")] = GetDbInteger(reader, 0, 0, -1);
                }
            }
            IsPopulated = true;
        }

        public async Task PopulateAsync()
        {
            _genres.Clear();
            await using (var connection = GetConnection)
            await using (var reader = await ExecuteReaderAsync(GenreSqlRepository.GetGenres(), connection))
            {
                while (await reader.ReadAsync())
                {
                    _genres[GetDbString(reader, 1, "")] = GetDbInteger(reader, 0, 0, -1);
                }
            }
            IsPopulated = true;
        }

        public void AddToCache(string genre, int id)
        {
            // A null genre is stored under the empty key, matching the lookup in
            // GetGenreIdCacheOnly.
            _genres[genre ?? string.Empty] = id;
        }

        public int GetGenreIdCacheOnly(string genre)
        {
            // -1 marks a miss; IsPopulated is not checked, so before Populate every lookup misses.
            return _genres.TryGetValue(genre ?? string.Empty, out var id) ? id : -1;
        }

        /// <summary>
        /// A genre missing from the cache is created on con and cached.
        /// </summary>
        public int GetGenreId(string genre, IDbConnection con)
        {
            var id = GetGenreIdCacheOnly(genre);
            if (id != -1)
            {
                return id;
            }

            // The new genre is inserted on con with no transaction.
            id = CreateGenre(genre, con);
            AddToCache(genre, id);
            return id;
        }

        public List<string> GetGenreList => new List<string>(_genres.Keys);

        /// <summary>
        /// Inserts the genre and returns its id, read back by name.
        /// </summary>
        public int CreateGenre(string genre, IDbConnection con)
        {
            return InsertGenre(genre, con, null);
        }

        void Helium.Abstractions.Interfaces.Dal.IGenreRepository.CreateGenreEx(string genre, IDbConnection con, IDbTransaction trans)
        {
            // The interface member drops the success flag that the public CreateGenreEx returns.
            CreateGenreEx(genre, con, trans);
        }

        public bool CreateGenreEx(string genre, IDbConnection con, IDbTransaction trans)
        {
            var id = InsertGenre(genre, con, trans);
            AddToCache(genre, id);
            return id > 0;
        }

        public async Task<bool> CreateGenreExAsync(string genre, IConnection con, IDbTransaction trans)
        {
            // One parameter list serves both the insert and the read-back, so @genre is bound to
            // the same name in each.
            var dbParams = new List<DatabaseParameter> { new DatabaseParameter("@genre", genre) };
            await ExecuteNonQueryUsingSpecificConAsync(GenreSqlRepository.CreateGenre(), con, dbParams, trans);
            // With no matching row ExecuteScalarAsync gives 0, which is still cached and makes the
            // result false.
            var id = await ExecuteScalarAsync<int>(GenreSqlRepository.GetGenreIdByName(), con.DatabaseConnection, con.DatabaseType, trans, dbParams);
            AddToCache(genre, id);
            return id > 0;
        }

        /// <summary>
        /// Deletes genres no track references; their cache entries go too.
        /// </summary>
        public void RemoveOrphanedGenres()
        {
            using var connection = GetConnection;
            // The orphan ids are read in full on the connection GetIdListByQuery takes; each
            // delete then runs on connection without a transaction.
            foreach (var id in GetIdListByQuery(GenreSqlRepository.GetOrphanedGenres(), null))
            {
                ExecuteNonQueryUsingSpecificCon(GenreSqlRepository.DeleteGenre(), connection.DatabaseConnection,
                    new List<DatabaseParameter> { new DatabaseParameter("@id", id) }, null);
            }
            // Reloads the cache from scratch so the deleted genres drop out of it.
            Populate();
        }

        private int InsertGenre(string genre, IDbConnection con, IDbTransaction trans)
        {
            var dbParams = new List<DatabaseParameter> { new DatabaseParameter("@genre", genre) };
            ExecuteNonQueryUsingSpecificCon(GenreSqlRepository.CreateGenre(), con, dbParams, trans);
            // The read-back uses the same con and trans as the insert, so it finds a row inserted
            // inside an uncommitted transaction; the engine type comes from the shared Connection.
            return ExecuteScalar<int>(GenreSqlRepository.GetGenreIdByName(), con, Connection.DatabaseType, trans, dbParams);
        }
    }
}
