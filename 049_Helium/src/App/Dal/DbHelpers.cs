/*
 * Static helpers for the data layer: they turn strings into quoted SQL literals, doubling
 * backslashes when the active database is MySQL, and read columns from a DbDataReader into plain
 * strings, numbers, dates and booleans without failing on NULL. QuotedArg chains
 * FixBackslashForMySql and QuotedStr and adds the global DbPrefix, so the global database type and
 * prefix must be set before it runs. The column readers check IsDBNull first and then branch on
 * GetFieldType to pick a typed getter. When the value is NULL or the type is not handled, they
 * return 0, false, an empty string, the current time or a caller default.
 */
using System;
using System.Data;
using System.Data.Common;
using System.Linq;
using System.Text;
using System.Threading.Tasks;

using Helium.App.Models;

using Helium.Abstractions.Types;

namespace Helium.App.Dal
{
    public static class DbHelpers
    {

        /// <summary>
        ///  Makes the string sql readey: quoted and now SQL statment terminators
        /// </summary>
        public static string QuotedStr(string s)
        {
            // Doubles each single quote and wraps the result in single quotes, so O'Neil becomes
            // 'O''Neil'; a null s throws from Replace.
            return "'" + s.Replace("'", "''") + "'";
        }
        /// <summary>
        ///  Forced to do this due to a MySQL bug where a LIKE clause with an escape char is never used
        /// https://bugs.mysql.com/bug.php?id=36767
        /// </summary>
        public static string FixBackslashForMySql(string data, bool isLikeQuery = false, bool force = false)
        {
            // The force flag applies the doubling on any database type. Each backslash becomes
            // two, or four when isLikeQuery is set, because the verbatim literal holds four
            // characters: a\b becomes a\\b, or a\\\\b for a LIKE pattern.
            if (HeliumGlobal.Instance.ActiveDatabaseType == DatabaseTypes.MySQL || force)
            {
                return data.Replace("\\", isLikeQuery == false ? "\\\\" : @"\\\\");
            }

            // On other databases the text comes back unchanged.
            return data;
        }
        /// <summary>
        /// Used to provide an empty default string value instead of null.
        /// </summary>
        public static string EmptyStr(string data)
        {
            return data ?? string.Empty;
        }
        /// <summary>
        ///  Makes the string sql readey: quoted and now SQL statment terminators
        /// </summary>
        public static string QuotedArg(this string s)
        {
            // Null or empty input yields the two-character literal '' with no DbPrefix in front,
            // unlike non-empty input.
            if (string.IsNullOrEmpty(s))
                return QuotedStr(string.Empty);
            // Backslashes are doubled before quotes are escaped and wrapped, and the prefix from
            // the global instance is placed directly before the opening quote.
            return HeliumGlobal.Instance.DbPrefix + QuotedStr(FixBackslashForMySql(s));
        }


        /// <summary>
        /// Friendly method for reading strings from data objects that may be NULL. Always returns a string, even when they object contained null.
        /// When displaying in the UI, null values show up as an empty string.
        /// </summary>
        public static string GetDbString(this DbDataReader reader, int index)
        {
            // Non-NULL values go through ToString, so a number or date comes back in the text form
            // of the current culture.
            return reader.IsDBNull(index) ? string.Empty : reader.GetValue(index).ToString() ?? string.Empty;
        }

        public static string GetDbStringSafe(DbDataReader reader, int index)
        {
            return reader.IsDBNull(index) ? string.Empty : reader.GetValue(index).ToString() ?? string.Empty;
        }
        public static async Task<string> GetDbStringAsync(DbDataReader reader, int index)
        {
            // Only the NULL check is awaited; GetValue is then read synchronously.
            return await reader.IsDBNullAsync(index) ? string.Empty : reader.GetValue(index).ToString() ?? string.Empty;
        }
        /// <summary>
        /// Returns a double for float, double or decimal columns; NULL and every other field type,
        /// integers included, give 0.
        /// </summary>
        public static double GetDbFloat(DbDataReader reader, int index)
        {
            if (reader.IsDBNull(index))
            {
                return 0;
            }
            else if (reader.GetFieldType(index) == typeof(float))
            {
                return reader.GetFloat(index);
            }
            else if (reader.GetFieldType(index) == typeof(double))
            {
                return reader.GetDouble(index);
            }
            else if (reader.GetFieldType(index) == typeof(decimal))
            {
                // Converting decimal to double can lose digits beyond the precision of a double.
                return (double)reader.GetDecimal(index);
            }
            return 0;
        }

        /// <summary>
        /// Reads a date/time that may be NULL. Returns the current time when the value is NULL or cannot be read.
        /// </summary>
        public static DateTime GetDbDateTime(DbDataReader reader, int index)
        {
            // NULL maps to DateTime.Now in local time, so a missing date reads the same as the
            // moment of reading.
            if (reader.IsDBNull(index))
            {
                return DateTime.Now;
            }
            // Any exception from GetDateTime is swallowed and replaced by the current time.
            try
            {
                return reader.GetDateTime(index);
            }
            catch
            {
                return DateTime.Now;
            }
        }

        /// <summary>
        /// When the db value is NULL, returns null if defaultToNull is set, otherwise the current time.
        /// </summary>
        public static DateTime? GetDbDateTime(DbDataReader reader, int index, bool defaultToNull = false)
        {
            // A call with only reader and index binds to the two-argument overload above, because
            // C# prefers the candidate that needs no omitted optional parameter, so this overload
            // runs only when the third argument is passed.
            if (defaultToNull && reader.IsDBNull(index))
                return null;

            if (reader.IsDBNull(index))
            {
                if (defaultToNull)
                    return null;
                return DateTime.Now;
            }
            // Exceptions from GetDateTime are not caught here, unlike in the two-argument
            // overload.
            return reader.GetDateTime(index);
        }

        /// <summary>
        /// A NULL byte column reads as 0, the same as a stored 0.
        /// </summary>
        public static int GetDbByte(DbDataReader reader, int index)
        {
            return reader.IsDBNull(index) ? 0 : reader.GetByte(index);
        }
        public static int AsInt(this DbDataReader reader, int index)
        {
            // AsInt is the extension form of GetDbIntSafe, so it follows that method's type switch
            // rather than the conversion in GetDbInt.
            return GetDbIntSafe(reader, index);
        }
        public static int GetDbInt(this DbDataReader reader, int index)
        {
            // An index past the last column, or a NULL value, yields 0 instead of throwing.
            if (index >= reader.FieldCount || reader.IsDBNull(index))
            {
                return 0;
            }
            else
            {
                try
                {
                    var val = reader.GetValue(index);
                    // Convert.ToInt32 accepts any IConvertible value and rounds fractions to the
                    // nearest integer with ties to even, so 2.5 gives 2 and 3.5 gives 4; strings
                    // must parse as integers.
                    return Convert.ToInt32(val);
                }
                catch (Exception)
                {
                    // A failed conversion, overflow included, returns 0.
                    return 0;
                }
            }
        }
        /// <summary>
        /// Picks a typed getter from the column's field type. Fractional types truncate toward
        /// zero, so 2.9 gives 2 here where GetDbInt would give 3.
        /// </summary>
        public static int GetDbIntSafe(DbDataReader reader, int index)
        {
            if (index >= reader.FieldCount)
            {
                return 0;
            }
            if (reader.IsDBNull(index))
            {
                return 0;
            }
            else if (reader.GetFieldType(index) == typeof(byte))
            {
                return reader.GetByte(index);
            }
            else if (reader.GetFieldType(index) == typeof(Int32))
            {
                return reader.GetInt32(index);
            }
            else if (reader.GetFieldType(index) == typeof(long))
            {
                return (int)reader.GetInt64(index);
            }
            else if (reader.GetFieldType(index) == typeof(int))
            {
                return reader.GetInt32(index);
            }
            else if (reader.GetFieldType(index) == typeof(Int16))
            {
                return reader.GetInt16(index);
            }
            else if (reader.GetFieldType(index) == typeof(decimal))
            {
                // The decimal cast truncates toward zero and throws OverflowException when the
                // value does not fit in an int, and nothing here catches it.
                return (int)reader.GetDecimal(index);
            }
            else if (reader.GetFieldType(index) == typeof(double))
            {
                return (int)reader.GetDouble(index);
            }
            else if (reader.GetFieldType(index) == typeof(string))
            {
                // A string that is not an integer leaves value at 0, which TryParse sets on
                // failure.
                int.TryParse(reader.GetString(index), out int value);
                return value;
            }
            // Float, bool and any other field type fall through to 0.
            return 0;
        }
        /// <summary>
        /// Returns defaultValue, -1 unless given, for an out-of-range index, NULL, an unhandled
        /// type, an unparsable string or any exception, so a stored 0 stays distinct from a missing
        /// value.
        /// </summary>
        public static async Task<int> GetDbIntAsync(DbDataReader reader, int index, int defaultValue = -1)
        {
            if (index >= reader.FieldCount)
            {
                return defaultValue;
            }
            if (await reader.IsDBNullAsync(index))
            {
                return defaultValue;
            }
            try
            {
                // GetFieldType is treated as nullable, and a null type falls through to
                // defaultValue.
                Type? fieldType = reader.GetFieldType(index);
                if (fieldType != null)
                {
                    if (fieldType == typeof(byte))
                    {
                        return reader.GetByte(index);
                    }
                    else if (fieldType == typeof(Int32))
                    {
                        return reader.GetInt32(index);
                    }
                    else if (fieldType == typeof(long))
                    {
                        return (int)reader.GetInt64(index);
                    }
                    else if (fieldType == typeof(int))
                    {
                        return reader.GetInt32(index);
                    }
                    else if (fieldType == typeof(Int16))
                    {
                        return reader.GetInt16(index);
                    }
                    else if (fieldType == typeof(decimal))
                    {
                        return (int)reader.GetDecimal(index);
                    }
                    else if (fieldType == typeof(double))
                    {
                        return (int)reader.GetDouble(index);
                    }
                    else if (fieldType == typeof(float))
                    {
                        // Unlike GetDbIntSafe, this method handles float columns, truncating them
                        // toward zero.
                        return (int)reader.GetFloat(index);
                    }
                    else if (fieldType == typeof(string))
                    {
                        if (int.TryParse(reader.GetString(index), out int value))
                        {
                            return value;
                        }
                        return defaultValue;
                    }
                }
                return defaultValue;
            }
            catch
            {
                return defaultValue;
            }
        }
        /// <summary>
        /// The long counterpart of GetDbIntAsync, with the same defaults and failure handling;
        /// integer widths widen without loss and fractional types truncate toward zero.
        /// </summary>
        public static async Task<long> GetDbLongAsync(DbDataReader reader, int index, long defaultValue = -1)
        {
            if (index >= reader.FieldCount)
            {
                return defaultValue;
            }
            if (await reader.IsDBNullAsync(index))
            {
                return defaultValue;
            }
            try
            {
                Type? fieldType = reader.GetFieldType(index);
                if (fieldType != null)
                {
                    if (fieldType == typeof(byte))
                    {
                        return reader.GetByte(index);
                    }
                    else if (fieldType == typeof(Int16))
                    {
                        return reader.GetInt16(index);
                    }
                    else if (fieldType == typeof(int))
                    {
                        return reader.GetInt32(index);
                    }
                    else if (fieldType == typeof(long))
                    {
                        return reader.GetInt64(index);
                    }
                    else if (fieldType == typeof(decimal))
                    {
                        return (long)reader.GetDecimal(index);
                    }
                    else if (fieldType == typeof(double))
                    {
                        return (long)reader.GetDouble(index);
                    }
                    else if (fieldType == typeof(float))
                    {
                        return (long)reader.GetFloat(index);
                    }
                    else if (fieldType == typeof(string))
                    {
                        if (long.TryParse(reader.GetString(index), out long value))
                        {
                            return value;
                        }
                        return defaultValue;
                    }
                }
                return defaultValue;
            }
            catch
            {
                return defaultValue;
            }
        }
        /// <summary>
        /// Gives null for NULL and also for any unlisted field type, such as string or float, so
        /// null does not always mean the column was NULL.
        /// </summary>
        public static int? GetDbNullableInt(DbDataReader reader, int index)
        {
            return reader.IsDBNull(index)
                ? null
                : reader.GetFieldType(index) == typeof(byte)
                ? reader.GetByte(index)
                : reader.GetFieldType(index) == typeof(Int32)
                ? reader.GetInt32(index)
                : reader.GetFieldType(index) == typeof(Int16)
                ? reader.GetInt16(index)
                : reader.GetFieldType(index) == typeof(long)
                ? (int)reader.GetInt64(index)
                : reader.GetFieldType(index) == typeof(decimal)
                ? (int)reader.GetDecimal(index)
                : reader.GetFieldType(index) == typeof(double)
                ? (int)reader.GetDouble(index)
                : null;
        }
        /// <summary>
        /// On NULL this returns the caller's default, but it reads the value with GetInt32
        /// directly, with no type switch and no exception handling.
        /// </summary>
        public static int GetDbInt(DbDataReader reader, int index, int defaultValue)
        {
            return reader.IsDBNull(index) ? defaultValue : reader.GetInt32(index);
        }
        /// <summary>
        /// True for any non-zero value in a byte, Int32, Int16 or long column; NULL and every other
        /// field type, string included, give false.
        /// </summary>
        public static bool GetDbBool(DbDataReader reader, int index)
        {
            return reader.IsDBNull(index)
                ? false
                : reader.GetFieldType(index) == typeof(byte)
                ? reader.GetByte(index) != 0
                : reader.GetFieldType(index) == typeof(Int32)
                ? reader.GetInt32(index) != 0
                : reader.GetFieldType(index) == typeof(Int16)
                ? reader.GetInt16(index) != 0
                : reader.GetFieldType(index) == typeof(long)
                ? (int)reader.GetInt64(index) != 0
                : false;
        }

    }
}
