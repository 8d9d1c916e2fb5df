/*
 * Helpers for copying rows into another database. They prepare a target table for inserts that
 * carry their own key values, and turn reader values into SQL literal text for generated
 * statements. InactivateAutoInc runs before the inserts and ActivateAutoInc after them, both on
 * the repository's shared connection.
 */
using System.Data.Common;
using Helium.Abstractions.Interfaces;
using Helium.Abstractions.Types;
using Helium.Dal;
using Helium.Dal.Core.Repositories.Base;

namespace Helium.App.Dal.Helpers
{
    public static class ImportDatabaseHelpers
    {
        public static void InactivateAutoInc(IConnection connection, RepositoryBase repository, string table)
        {
            string sql = string.Empty;
            // These MySQL settings are session variables, so they only apply to statements sent on
            // the same connection. The table name is not used in this branch.
            if (connection.DatabaseType == DatabaseTypes.MySQL)
            {
                sql = "SET autocommit = 0;";
                repository.ExecuteNonQueryUsingSameCon(sql);
                sql = "SET unique_checks = 0;";
                repository.ExecuteNonQueryUsingSameCon(sql);
                sql = "SET foreign_key_checks = 0;";
                repository.ExecuteNonQueryUsingSameCon(sql);
            }
            else if (connection.DatabaseType == DatabaseTypes.SQLServer || 
                connection.DatabaseType == DatabaseTypes.SQLServerCompact)
            {
                // IDENTITY_INSERT lets explicit values go into the identity column. SQL Server
                // allows it ON for only one table per session, so ActivateAutoInc must run before
                // the next table is switched on.
                sql = string.Format("SET IDENTITY_INSERT {0} ON;", table);
                repository.ExecuteNonQueryUsingSameCon(sql);
            }
        }

        public static void ActivateAutoInc(IConnection connection, RepositoryBase repository, string table)
        {
            // Only the SQL Server identity setting is switched back. No statement is sent for
            // MySQL or any other type.
            if (connection.DatabaseType == DatabaseTypes.SQLServer ||
               connection.DatabaseType == DatabaseTypes.SQLServerCompact)
            {
                var sql = string.Format("SET IDENTITY_INSERT {0} OFF;", table);
                repository.ExecuteNonQueryUsingSameCon(sql);
            }
        }

        /// <summary>
        /// Returns the keyword NULL for a DB null. Otherwise QuotedArg doubles the quotes, adds the
        /// global prefix and, on MySQL, doubles backslashes.
        /// </summary>
        public static string nullString(DbDataReader reader, string key)
        {
            if (reader[key] == System.DBNull.Value)
                return "NULL";
            else
                return DbHelpers.QuotedArg((string)reader[key]);
        }

        public static string nullInt(DbDataReader reader, string key)
        {
            if (reader[key] == System.DBNull.Value)
                return "NULL";
            else
            {
                var res = reader[key];
                try
                {
                    int val = 0;
                    // Each integer type is unboxed with its exact type before it is widened to
                    // int. uint and ulong are printed directly because they can exceed int. A
                    // decimal is truncated toward zero, so 12.9 gives 12 and -3.7 gives -3.
                    if (res is byte)
                        val = (byte)res;
                    else if (res is int)
                        val = (int)res;                    
                    else if (res is long)
                        val = (int)(long)res;
                    else if (res is short)
                        val = (short)res;
                    else if (res is sbyte)
                        val = (sbyte)res;
                    else if (res is ushort)
                        val = (ushort)res;
                    else if (res is uint)
                        return ((uint)res).ToString();
                    else if (res is ulong)
                        return ((ulong)res).ToString();
                    else if (res is decimal)
                        return System.Decimal.Truncate((decimal)res).ToString(System.Globalization.CultureInfo.InvariantCulture);
                    return val.ToString();
                }
                catch (System.Exception ex) 
                {
                    return "0";
                }
            }
        }

        public static string nullDate(DbDataReader reader, string key)
        {
            if (reader[key] == System.DBNull.Value)
                return "null";
            else
            {
                var res = reader[key];
                if (res is System.DateTime)
                {
                    var dt = (System.DateTime)res;
                    // Fixed-width year-month-day hour:minute:second text, so milliseconds are
                    // dropped.
                    return DbHelpers.QuotedArg(string.Format("{0:0000}-{1:00}-{2:00} {3:00}:{4:00}:{5:00}", dt.Year, dt.Month, dt.Day, dt.Hour, dt.Minute, dt.Second));
                }
                else
                {
                    // A value that is not a DateTime is replaced by the current local time.
                    var dt = System.DateTime.Now;
                    return DbHelpers.QuotedArg(string.Format("{0:0000}-{1:00}-{2:00} {3:00}:{4:00}:{5:00}", dt.Year, dt.Month, dt.Day, dt.Hour, dt.Minute, dt.Second));
                }
            }
        }

        public static string nullFloat(DbDataReader reader, string key)
        {
            if (reader[key] == System.DBNull.Value)
                return "null";
            else
            {
                // A fixed "." separator keeps the literal valid SQL under any culture, which could
                // otherwise write 1,5 for 1.5.
                var nfi = new System.Globalization.NumberFormatInfo();
                nfi.NumberDecimalSeparator = ".";

                var res = reader[key];
                // Only double and float are read. Any other type, such as decimal, is written as
                // 0.
                double ret = 0;
                if (res is double)
                    ret = (double)res;
                else if (res is float)
                    ret = (float)res;

                return ret.ToString(nfi);
            }
        }
    }
}
