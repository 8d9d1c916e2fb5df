using System.Data.Common;
using Helium.Abstractions.Types;
using Helium.Dal.Core.Repositories.Base;

namespace Helium.App.Dal.Repositories
{
    /// <summary>
    /// Parameterised reads the genre and year views use for the items connected to one genre or year.
    /// </summary>
    internal static class ConnectionQueries
    {
        /// <summary>
        /// Reads at most max rows (all rows when max &lt;= 0) of a query ordered by the caller.
        /// </summary>
        public static async Task<List<T>> ReadListAsync<T>(this RepositoryBase repository, string sql,
            List<DatabaseParameter> parameters, int max, Func<DbDataReader, T> map)
        {
            var result = new List<T>();
            await using (var connection = repository.GetConnection)
            await using (var reader = await repository.ExecuteReaderAsync(sql, connection, parameters))
            {
                while ((max <= 0 || result.Count < max) && await reader.ReadAsync())
                {
                    result.Add(map(reader));
                }
            }

            return result;
        }

        public static Task<int> CountAsync(this RepositoryBase repository, string sql, List<DatabaseParameter> parameters)
        {
            return repository.ExecuteScalarAsync<int>(sql, parameters);
        }

        /// <summary>
        /// "@p0,@p1,..." for an IN list, with one parameter a value.
        /// </summary>
        public static string InList(IEnumerable<int> values, string prefix, List<DatabaseParameter> parameters)
        {
            var names = new List<string>();
            foreach (var value in values)
            {
                var name = "@" + prefix + names.Count;
                names.Add(name);
                parameters.Add(new DatabaseParameter(name, value));
            }

            return string.Join(",", names);
        }
    }
}
