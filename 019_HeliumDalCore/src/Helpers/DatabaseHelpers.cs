/*
 * Prepares values for SQL text and reads values back from data readers, with each step adjusted to
 * the engine that `_connectionData.DatabaseType` reports. Strings can be cut to a column length,
 * escaped for use inside a literal, or turned into a full literal. `SecureArg` and `QuotedArg`
 * both pass through `FixBackslashForMySql`, while `DbPrefix` and `LikeCommand` read the same
 * engine setting. The reader getters turn NULL into a default value. The album-artist helpers
 * split a semicolon-separated text into a case-insensitive set and join artists back into display
 * text.
 */
using System;
using System.Collections.Generic;
using System.Data.Common;
using System.Linq;
using Helium.Abstractions.Types;
using Helium.Dal.Core.Abstractions.Interfaces;

namespace Helium.Dal.Core.Helpers
{
    public class DatabaseHelpers : IDatabaseHelpers, Helium.Abstractions.Interfaces.Dal.IDatabaseHelpers
    {
        /// <summary>
        /// Only `DatabaseType` is read from this field. `LikeCommand` alone checks it for null;
        /// every other member that reads it dereferences it directly.
        /// </summary>
        private readonly IConnectionData _connectionData;

        public DatabaseHelpers(IConnectionData connectionData)
        {
            _connectionData = connectionData;
        }

        /// <summary>
        /// DBNull is passed back unchanged. Any other value is cast to string, so a non-string
        /// value throws `InvalidCastException`, while a null reference is returned as is.
        /// </summary>
        public object FixedString(object data, int length)
        {
            if (data == System.DBNull.Value) return data;

            var inData = (string) data;

            var len = length;
            // On MySQL a length of 0 becomes a cap of 1024 characters here, against 8192 in the
            // string overload. For example, a 2000-character text with length 0 on MySQL comes
            // back as its first 1024 characters. On other engines 0 or a negative length leaves
            // the text whole.
            if (_connectionData.DatabaseType == DatabaseTypes.MySQL && len == 0)
                len = 1024;

            if (len <= 0) return data; // no limit

            if (string.IsNullOrEmpty(inData)) return data;

            if (inData.Length > len)
                return inData.Substring(0, len);

            return data;
        }

        public string FixedString(string data, int length)
        {
            var len = length;
            if (_connectionData.DatabaseType == DatabaseTypes.MySQL && len == 0)
                len = 8192;

            if (len <= 0) return data; // no limit

            if (string.IsNullOrEmpty(data)) return data;

            if (data.Length > len)
                return data.Substring(0, len);
            return data;
        }

        /// <summary>
        /// Escapes text for use inside a literal whose quotes the caller writes, and adds no `N`
        /// prefix. Quotes are doubled first, then backslashes are fixed on MySQL, so `O'B\` becomes
        /// `O''B\\`. Null or empty input gives an empty string.
        /// </summary>
        public string SecureArg(string s, bool isLikeQuery)
        {
            if (string.IsNullOrEmpty(s))
            {
                return string.Empty;
            }
            return FixBackslashForMySql(s.Replace("'", "''"), isLikeQuery);
        }

        /// <summary>
        /// Builds a complete literal. Backslashes are fixed first, then `QuotedStr` doubles quotes
        /// and wraps the text, then `DbPrefix` is put in front. For example, `it's` on SQL Server
        /// gives `N'it''s'`. Empty or null input gives `''` with no prefix.
        /// </summary>
        public string QuotedArg(string s)
        {
            if (string.IsNullOrEmpty(s)) return QuotedStr(string.Empty);

            return DbPrefix + QuotedStr(FixBackslashForMySql(s, false));
        }

        public string QuotedStr(string s)
        {
            // A null `s` throws `NullReferenceException` from `Replace`, so callers must pass a
            // string.
            return "'" + s.Replace("'", "''") + "'";
        }

        /// <summary>
        /// On MySQL a backslash is an escape character in string literals and also LIKE's default
        /// escape. Each backslash is therefore doubled, or quadrupled for LIKE patterns, so one `\`
        /// becomes `\\\\` in the SQL text. Other engines get the data unchanged.
        /// </summary>
        public string FixBackslashForMySql(string data, bool isLikeQuery = false)
        {
            if (_connectionData.DatabaseType == DatabaseTypes.MySQL)
            {
                var result = string.Empty;
                if (!isLikeQuery)
                    result = data.Replace("\\", "\\\\");
                else
                    result = data.Replace("\\", "\\\\\\\\");

                return result;
            }
            return data;
        }

        /// <summary>
        /// Applies the same doubling or quadrupling of backslashes as `FixBackslashForMySql`.
        /// </summary>
        public string FixBackslashForMySqlEx(string data,
            bool isLikeQuery = false)
        {
            if (_connectionData.DatabaseType == DatabaseTypes.MySQL)
            {
                var result = string.Empty;
                if (!isLikeQuery)
                    result = data.Replace("\\", "\\\\");
                else
                    result = data.Replace("\\", "\\\\\\\\");

                return result;
            }
            return data;
        }

        /// <summary>
        /// Checks the field type in the order byte, int, long, short, decimal. NULL and any other
        /// type, such as string or double, give 0. A long is cast without a range check. A decimal
        /// is truncated toward zero and throws `OverflowException` when it is outside the int
        /// range.
        /// </summary>
        public int GetDbInt(DbDataReader reader, int index)
        {
            if (reader.IsDBNull(index)) return 0;

            if (reader.GetFieldType(index) == typeof (byte))
                return reader.GetByte(index);

            if (reader.GetFieldType(index) == typeof (int))
                return reader.GetInt32(index);

            if (reader.GetFieldType(index) == typeof (long))
                return (int) reader.GetInt64(index);

            if (reader.GetFieldType(index) == typeof (short))
                return reader.GetInt16(index);

            if (reader.GetFieldType(index) == typeof (decimal))
                return (int) reader.GetDecimal(index);

            return 0;
        }

        public string GetDbString(DbDataReader reader, int index)
        {
            // NULL becomes an empty string, so callers cannot tell a NULL from a stored empty
            // text.
            return reader.IsDBNull(index) ? string.Empty : reader.GetString(index);
        }

        /// <summary>
        /// PostgreSQL's LIKE is case-sensitive, so it gets ILIKE; every other engine gets LIKE.
        /// </summary>
        public string LikeCommand => _connectionData != null && _connectionData.DatabaseType == DatabaseTypes.PostgreSQL ? "ILIKE" : "LIKE";

        /// <summary>
        /// True when every character is a letter, e.g. "A" or "Ä"; an empty text is not alpha.
        /// </summary>
        public static bool IsAlpha(string s)
        {
            return !string.IsNullOrEmpty(s) && s.All(char.IsLetter);
        }

        /// <summary>
        /// True when every character is a digit; an empty text is not numeric.
        /// </summary>
        public static bool IsNumeric(string s)
        {
            return !string.IsNullOrEmpty(s) && s.All(char.IsDigit);
        }

        /// <summary>
        /// Doubles single quotes and, unless surroundWithQuotes is false, wraps the text in them; null
        /// gives an empty literal.
        /// </summary>
        public static string QuotedString(string input, bool surroundWithQuotes = true)
        {
            var text = (input ?? string.Empty).Replace("'", "''");
            return surroundWithQuotes ? "'" + text + "'" : text;
        }

        public byte GetDbByte(DbDataReader reader, int index)
        {
            // `Convert.ToByte` accepts any convertible value, but a value outside 0–255, such as
            // an int 300, throws `OverflowException`.
            return reader.IsDBNull(index) ? (byte)0 : Convert.ToByte(reader.GetValue(index));
        }

        public int? GetDbNullableInt(DbDataReader reader, int index)
        {
            // Returns null only for NULL. An unsupported field type still gives 0 through
            // `GetDbInt`.
            if (reader.IsDBNull(index)) return null;
            return GetDbInt(reader, index);
        }

        /// <summary>
        /// Album artists are kept as one text separated by semicolons; customFunc replaces that
        /// splitting when given.
        /// </summary>
        public HashSet<string> SplitAlbumArtist(string data, Func<string, HashSet<string>> customFunc)
        {
            // When `customFunc` is given it receives `data` untouched, including null or empty
            // input.
            if (customFunc != null) return customFunc(data);
            // The set ignores case under the invariant culture, so `ABBA;abba ; Queen` gives
            // {ABBA, Queen} and keeps the first spelling.
            var result = new HashSet<string>(StringComparer.InvariantCultureIgnoreCase);
            if (string.IsNullOrEmpty(data)) return result;
            foreach (var artist in data.Split(';'))
            {
                if (artist.Trim() != string.Empty) result.Add(artist.Trim());
            }
            return result;
        }

        public string AlbumArtistVisualText(HashSet<string> artists)
        {
            // Names appear in the set's enumeration order, which need not match the order they
            // were added in.
            return string.Join("; ", artists);
        }

        /// <summary>
        /// Each artist is preceded by its separator command, e.g. "A", " & B" gives "A & B".
        /// </summary>
        public string AlbumArtistVisualText(List<MultipleAlbumArtistHolder> artists)
        {
            // A null `Command` counts as an empty separator, so the first artist usually carries
            // none.
            return string.Concat(artists.Select(a => (a.Command ?? string.Empty) + a.Artist));
        }

        private string DbPrefix
        {
            get
            {
                // SQL Server needs the `N` prefix to read a literal as Unicode text.
                if (_connectionData.DatabaseType == DatabaseTypes.SQLServer)
                    return "N";

                return string.Empty;
            }
        }
    }
}
