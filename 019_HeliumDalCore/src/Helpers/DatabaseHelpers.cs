using System.Data.Common;
using Helium.Abstractions.Interfaces;
using Helium.Abstractions.Interfaces.Dal;
using Helium.Abstractions.Types;

namespace Helium.Dal.Core.Helpers
{
    public class DatabaseHelpers : IDatabaseHelpers
    {
        private readonly IConnectionData _connectionData;

        public DatabaseHelpers(IConnectionData connectionData)
        {
            _connectionData = connectionData;
        }

        public object FixedString(object data, int length)
        {
            if (data == System.DBNull.Value) return data;

            var inData = (string) data;

            var len = length;
            if (_connectionData.DatabaseType == DatabaseTypes.MySql && len == 0)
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
            if (_connectionData.DatabaseType == DatabaseTypes.MySql && len == 0)
                len = 8192;

            if (len <= 0) return data; // no limit

            if (string.IsNullOrEmpty(data)) return data;

            if (data.Length > len)
                return data.Substring(0, len);
            return data;
        }

        public string SecureArg(string s, bool isLikeQuery)
        {
            if (string.IsNullOrEmpty(s))
            {
                return string.Empty;
            }
            return FixBackslashForMySql(s.Replace("'", "''"), isLikeQuery);
        }

        public string QuotedArg(string s)
        {
            if (string.IsNullOrEmpty(s)) return QuotedStr(string.Empty);

            return DbPrefix + QuotedStr(FixBackslashForMySql(s, false));
        }

        public string QuotedStr(string s)
        {
            return "'" + s.Replace("'", "''") + "'";
        }

        public string FixBackslashForMySql(string data, bool isLikeQuery = false)
        {
            if (_connectionData.DatabaseType == DatabaseTypes.MySql)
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

        public string FixBackslashForMySqlEx(string data,
            bool isLikeQuery = false)
        {
            if (_connectionData.DatabaseType == DatabaseTypes.MySql)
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
            return reader.IsDBNull(index) ? string.Empty : reader.GetString(index);
        }

        private string DbPrefix
        {
            get
            {
                if (_connectionData.DatabaseType == DatabaseTypes.Mssql)
                    return "N";

                return string.Empty;
            }
        }
    }
}
