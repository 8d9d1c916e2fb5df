/*
 * List helpers for DatabaseParameter entries used with the tbldetail table. They look a parameter
 * up by key, set its value and Include flag, and build parameterized UPDATE and INSERT text. The
 * setters change existing entries only and do nothing when a key is absent, so the list must
 * already hold every parameter. Column names are the keys without "@", and each key itself is the
 * value placeholder.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;

namespace Helium.Abstractions.Types
{
    public static class DatabaseParameterExtensions
    {
        public static DatabaseParameter ByKey(this List<DatabaseParameter> parameters, string key)
        {
          return  parameters.FirstOrDefault(x => x.Key.Equals(key, StringComparison.InvariantCultureIgnoreCase));
        }

        /// <summary>
        /// The string is cut to the parameter's Size before it is stored. Because include defaults
        /// to false, a call without it also clears any earlier Include, which drops the entry from
        /// GetUpdateStatement.
        /// </summary>
        public static void SetStringByKey(this List<DatabaseParameter> parameters, string key, string value, bool include = false)
        {
            var parameter = parameters.ByKey(key);
            
            if (parameter != null)
            {
                parameter.Value = FixedString(value, parameter.Size);
                parameter.Include = include;
            }
        }

        /// <summary>
        /// Same lookup and set as SetStringByKey, but numbers and dates are stored as given, with
        /// no length limit.
        /// </summary>
        public static void SetIntByKey(this List<DatabaseParameter> parameters, string key, int value, bool include = false)
        {
            var parameter = parameters.ByKey(key);

            if (parameter != null)
            {
                parameter.Value = value;
                parameter.Include = include;
            }
        }

        public static void SetFloatByKey(this List<DatabaseParameter> parameters, string key, float value, bool include = false)
        {
            var parameter = parameters.ByKey(key);

            if (parameter != null)
            {
                parameter.Value = value;
                parameter.Include = include;
            }
        }

        public static void SetDoubleByKey(this List<DatabaseParameter> parameters, string key, double value, bool include = false)
        {
            var parameter = parameters.ByKey(key);

            if (parameter != null)
            {
                parameter.Value = value;
                parameter.Include = include;
            }
        }

        public static void SetDateByKey(this List<DatabaseParameter> parameters, string key, DateTime value, bool include = false)
        {
            var parameter = parameters.ByKey(key);

            if (parameter != null)
            {
                parameter.Value = value;
                parameter.Include = include;
            }
        }

        public static string GetUpdateStatement(this List<DatabaseParameter> parameters, int detailId, DatabaseTypes dbType)
        {
            var sb = new StringBuilder();
            
            sb.AppendLine("UPDATE tbldetail SET ");

            // Only entries with Include set become SET clauses.
            foreach (var v in parameters.Where(x => x.Include))
            {
                // Every "@" is removed, so key "@title" becomes column title.
                var cleanedKey = v.Key.Replace("@", "");

                // On MySQL the grouping column is quoted in backticks so that it is read as a
                // column name.
                if (dbType == DatabaseTypes.MySQL && cleanedKey.Equals("grouping", StringComparison.InvariantCultureIgnoreCase))
                {
                    cleanedKey = cleanedKey.Replace("grouping", "`grouping`");
                }
                    
                sb.AppendLine($"  {cleanedKey} = {v.Key}, ");
            }

            var statement = new StringBuilder();
            
            // TrimEnd drops the final newline and trailing space, so the last character is the
            // comma that Substring removes; "  title = @title," becomes "  title = @title".
            string the_sql = sb.ToString().TrimEnd();
            statement.AppendLine(the_sql.Substring(0, the_sql.Length - 1));
            // Only detailId is written into the text; values stay as key placeholders, so matching
            // values must be bound when the statement runs.
            statement.AppendLine($" WHERE detail_id= {detailId};");

            return statement.ToString();
        }

        /// <summary>
        /// Uses every entry except keys listed in skip, regardless of Include.
        /// </summary>
        public static string GetInsertStatement(this List<DatabaseParameter> parameters, DatabaseTypes dbType, string[] skip = null)
        {
            // Length of the ", " plus newline that follows the last item: 4 where NewLine is
            // "\r\n", and 3 where it is "\n".
            var skipCount = 2 + Environment.NewLine.Length;
            var sb = new StringBuilder();

            sb.AppendLine("INSERT INTO tbldetail (");

            foreach (var v in parameters)
            {
                // skip is matched against Key exactly and case-sensitively, unlike ByKey.
                if (skip != null && skip.Contains(v.Key))
                {
                    continue;
                }
                
                var cleanedKey = v.Key.Replace("@", "");

                if (dbType == DatabaseTypes.MySQL && cleanedKey.Equals("grouping", StringComparison.InvariantCultureIgnoreCase))
                {
                    cleanedKey = cleanedKey.Replace("grouping", "`grouping`");
                }
                
                sb.AppendLine($"{cleanedKey}, ");

            }

            // Strips the trailing ", " and newline so the column list ends with the last column
            // name.
            sb.Remove(sb.Length - skipCount, skipCount);
            sb.AppendLine(") VALUES (");

            // Second pass over the same list with the same skip test, so the placeholders line up
            // one-for-one with the columns above.
            foreach (var v in parameters)
            {
                if (skip != null && skip.Contains(v.Key))
                {
                    continue;
                }
                
                sb.AppendLine($"{v.Key}, ");
            }

            sb.Remove(sb.Length - skipCount, skipCount);
            sb.AppendLine(");");

            return sb.ToString();
        }

        /// <summary>
        /// Truncates data to at most length characters; a length of 0 or less means no limit, and
        /// null or empty input is returned as is. For example, ("Helium", 3) gives "Hel".
        /// </summary>
        public static string FixedString(string data, int length)
        {
            var fixLength = length;
            
            if (fixLength <= 0)
                return data;
            
            if (string.IsNullOrEmpty(data))
                return data;

            if (data.Length > fixLength)
                return data.Substring(0, fixLength);
            
            return data;
        }
    }
}
