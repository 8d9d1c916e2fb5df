/*
 * Runs caller-supplied SQL for a music-explorer tree and turns the result rows into node lists.
 * GetNodeData reads up to three columns per row as name, id and extra text, and can merge rows
 * whose name repeats. GetNodeTrackData reads one integer column after adjusting bracket syntax for
 * the database type stored at construction. Both methods catch any failure, log the SQL and return
 * whatever they collected before the error. GenerateFrom passes SQL to FromGenerator to build a
 * FROM clause.
 */
using FromGenerator;
using Helium.App.Dal.Helpers;
using Helium.Dal.Core.Repositories.Base;
using Helium.Dal.Interfaces;
using Helium.App.Models.SqlResult;
using System.Collections.Generic;
using System.Data.Common;
using System.Text.RegularExpressions;
using System.Threading.Tasks;

namespace Helium.Dal.Repositories
{
    using System;
    using System.Linq;

    using Helium.Abstractions.Interfaces;
    using IConnection = Helium.Dal.Core.Abstractions.Interfaces.IConnection;
    using Helium.Abstractions.Types;

    public class MusicExplorerRepository : RepositoryBase, IMusicExplorerDal
    {
        /// <summary>
        /// Engine type captured once from the connection and used to adapt SQL in GetNodeTrackData.
        /// </summary>
        private DatabaseTypes dbType;

        public MusicExplorerRepository(IConnection connection, IExtendedLogging extendedLogging)
          : base(connection, extendedLogging)
        {
            dbType = connection.DatabaseType;
        }

        /// <summary>
        /// Returns an empty list for null or empty SQL. Missing columns fall back to "" and -1, and
        /// rows with an empty name are skipped. With forceAvoidDuplicates, the first row of each
        /// exact (case-sensitive) name adds a node, and a later row with that name adds nothing but
        /// overwrites the id of the node found by case-insensitive match. For example, rows
        /// ("Rock",1) and ("Rock",5) give one node Rock with id 5.
        /// </summary>
        public List<MusicExplorerResult> GetNodeData(string sql, bool forceAvoidDuplicates = false)
        {
            var resultList = new List<MusicExplorerResult>();
            if (string.IsNullOrEmpty(sql))
            {
                return resultList;
            }

            try
            {
                var list = new List<string>();
                using (var connection = this.GetConnection)
                {
                    using (var reader = this.ExecuteReader(sql, connection))
                    {
                        while (reader.Read())
                        {
                            var letter = reader.FieldCount > 0 ? DbHelpers.SafeGetGetDbString(reader, 0, "") : "";
                            var id = reader.FieldCount > 1 ? reader.SaveGetDbInt(1, -1) : -1;
                            var otherdata = reader.FieldCount > 2 ? DbHelpers.SafeGetGetDbString(reader, 2, "") : "";

                            if (!string.IsNullOrEmpty(letter))
                            {
                                var avoid = true;
                                if (forceAvoidDuplicates)
                                {
                                    if (!list.Contains(letter))
                                    {
                                        list.Add(letter);
                                    }
                                    else
                                    {
                                        var found = resultList.FirstOrDefault(x => x.Name.Equals(letter, StringComparison.InvariantCultureIgnoreCase));
                                        if (found != null)
                                        {
                                            found.Id = id;
                                        }

                                        avoid = false;
                                    }
                                }

                                // The "@@##@@" marker is stripped from the stored name only;
                                // duplicate checks use the raw value.
                                if (avoid) resultList.Add(new MusicExplorerResult() { Name = letter.Replace("@@##@@", ""), Id = id, OtherData = otherdata });
                            }
                        }
                    }
                }
            }
            catch
            {
                // Any error while reading ends the loop, but the rows gathered so far are still
                // returned.
                Log.Error("Error getting node data: " + sql, null, false);
            }

            return resultList;
        }

        private string fixMySql( string sql )
        {
            // MySQL uses CHAR instead of NVARCHAR
            var result = Regex.Replace( sql, "Convert\\(NVARCHAR", "Convert(CHAR", RegexOptions.IgnoreCase );
            result = Regex.Replace( result, "AS NVARCHAR", "AS CHAR", RegexOptions.IgnoreCase );
            // These patterns match only the exact spacing "DATEPART ( year ,"; any other spacing
            // is left unchanged. For example, "DATEPART ( year , d)" becomes "YEAR( d)".
            result = Regex.Replace( result, "DATEPART \\( year ,", "YEAR(", RegexOptions.IgnoreCase );
            result = Regex.Replace( result, "DATEPART \\( month ,", "MONTH(", RegexOptions.IgnoreCase );
            result = Regex.Replace( result, "DATEPART \\( day ,", "DAY(", RegexOptions.IgnoreCase );

            return result;
        }

        /// <summary>
        /// Returns the first column of every row as an int. If an error occurs, it is logged and
        /// the ids read so far are returned.
        /// </summary>
        public async Task<List<int>> GetNodeTrackData(string sql)
        {
            sql = DatabaseHelper.FixBracketsForAccess(sql, dbType);
            var result = new List<int>();
            try
            {
                using (var reader = ExecuteReader(sql))
                {
                    while (reader.Read())
                    {
                        result.Add(DbHelpers.GetDbInt(reader, 0));
                    }
                }
            }
            catch
            {
                Log.Error("Error getting node track data: " + sql, null, false);
            }

            return result;
        }

        /// <summary>
        /// A new FromGenerator is created on every call, and an empty string is passed as its
        /// second argument.
        /// </summary>
        public string GenerateFrom(string sql)
        {
            var from = new FromGenerator.FromGenerator( Log, false );

            return from.GenerateFrom( sql, "" );
        }
    }
}
