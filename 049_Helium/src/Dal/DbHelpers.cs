/*
 * Shared helpers for building SQL literals and reading typed values from a DbDataReader. Quoting
 * and backslash escaping depend on HeliumGlobal, so QuotedArg's result changes with the active
 * database type and prefix. The readers replace DB nulls with fixed defaults such as 0, false, an
 * empty string or the current time. Several convert between numeric column types so the same code
 * works across providers.
 */
namespace Helium.Dal
{
    using System.Data.Common;
    using Helium.Abstractions.Types;
    using Helium.Models;
    using Helium.App.Models;

    public static class DbHelpers
    {
        #region Public Methods and Operators

        public static string QuotedStr(string s)
        {
            // Doubles embedded quotes, so it's becomes 'it''s'. A null argument throws on Replace,
            // which is why QuotedArg handles empty input first.
            return "'" + s.Replace("'", "''") + "'";
        }

        public static string FixBackslashForMySql(this string data, bool isLikeQuery = false)
        {
            // Checks the global active type rather than a connection. On MySQL, a\b becomes a\\b,
            // or a\\\\b for LIKE, which MySQL unescapes twice.
            if (HeliumGlobal.Instance.ActiveDatabaseType == DatabaseTypes.MySQL)
            {
                string retVal = string.Empty;
                if (!isLikeQuery)
                    retVal = data.Replace(@"\", @"\\");
                else
                    retVal = data.Replace(@"\", @"\\\\");
                return retVal;
            }
            return data;
        }
        public static string EmptyStr(string data)
        {
            if (data == null)
                return string.Empty;
            else
                return data;
        }

        public static string QuotedArg(string s)
        {
            // Empty or null input gives '' with no prefix.
            if (string.IsNullOrEmpty(s))
                return DbHelpers.QuotedStr(string.Empty);

            var global = HeliumGlobal.Instance;
            // With DbPrefix P, the value it's becomes P'it''s', after any MySQL backslash
            // doubling.
            return global.DbPrefix + QuotedStr(FixBackslashForMySql(s));
        }

        public static string GetDbString(DbDataReader reader, int index)
        {
            if (reader.IsDBNull(index))
                return string.Empty;
            else
                return reader.GetString(index);
        }

        /// <summary>
        /// Float, double and decimal columns are widened to double. Any other column type, such as
        /// an integer, yields 0.
        /// </summary>
        public static double GetDbFloat(DbDataReader reader, int index)
        {
            if (reader.IsDBNull(index))
            {
                return 0;
            }
            else if (reader.GetFieldType(index) == typeof(float)) 
                return (float)reader.GetFloat(index);
            else if (reader.GetFieldType(index) == typeof(double)) 
                return reader.GetDouble(index);
            else if (reader.GetFieldType(index) == typeof(decimal)) 
                return (double)reader.GetDecimal(index);
            else 
                return 0;
        }

        public static System.DateTime GetDbDateTime(DbDataReader reader, int index)
        {
            if (reader.IsDBNull(index))
            {
                return System.DateTime.Now;
            }
            else
                return reader.GetDateTime(index);
        }

        /// <summary>
        /// A call with two arguments picks the overload above, which has no optional parameter.
        /// Passing defaultToNull as true returns null instead of the current time for a DB null.
        /// </summary>
        public static System.DateTime? GetDbDateTime(DbDataReader reader, int index, bool defaultToNull = false)
        {
            if (reader.IsDBNull(index))
            {
                if (defaultToNull)
                    return null;

                return System.DateTime.Now;
            }
            else
                return reader.GetDateTime(index);
        }

        public static int GetDbByte(DbDataReader reader, int index)
        {
            if (reader.IsDBNull(index))
                return 0;
            else
                return reader.GetByte(index);
        }

        /// <summary>
        /// SQLite reports integers as long, which is cast to int. A decimal is truncated toward
        /// zero, so 7.9 gives 7. Unlisted types give 0.
        /// </summary>
        public static int GetDbInt(DbDataReader reader, int index)
        {
            if (reader.IsDBNull(index))
                return 0;
            else if (reader.GetFieldType(index) == typeof(byte))
                return reader.GetByte(index);
            else if (reader.GetFieldType(index) == typeof(int))
                return reader.GetInt32(index);
            else if (reader.GetFieldType(index) == typeof(long))
                return (int)(reader.GetInt64(index));
            else if (reader.GetFieldType(index) == typeof(short))
                return (int)(reader.GetInt16(index));
            else if (reader.GetFieldType(index) == typeof(decimal))
                return (int)(reader.GetDecimal(index));
            else
                return 0;
        }

        public static int GetDbInt16(DbDataReader reader, int index)
        {
            if (reader.IsDBNull(index))
                return 0;
            else
                return reader.GetInt16(index);
        }

        /// <summary>
        /// Unlike the two-argument version, this reads through GetInt32 only, without checking the
        /// column type.
        /// </summary>
        public static int GetDbInt(DbDataReader reader, int index, int defaultValue)
        {
            if (reader.IsDBNull(index))
                return defaultValue;
            else
                return reader.GetInt32(index);
        }

        public static bool GetDbBool(DbDataReader reader, int index)
        {
            // The value is read as a byte, and any non-zero byte counts as true.
            if (reader.IsDBNull(index))
                return false;
            else
                return reader.GetByte(index) != 0;
        }

        #endregion

        public static string SafeGetGetDbString(DbDataReader reader, int i, string defaultValue = "")
        {
            try
            {
                // A DBNull value prints as an empty string. Only an exception, such as a bad
                // index, returns defaultValue.
                return reader[i].ToString();
            }
            catch (System.Exception ex)
            {
                return defaultValue;
            }
        }

        public static int SaveGetDbInt(this DbDataReader reader, int i, int defaultValue = -1)
        {
            try
            {
                // A DB null still gives 0 from GetDbInt. defaultValue is returned only when
                // reading throws.
                return GetDbInt(reader, i);
            }
            catch (System.Exception ex)
            {
                return defaultValue;
            }
        }
    }
}
