/*
 * Builds SQL statement text from four clause buffers, each seeded with its keyword, to which
 * callers append raw fragments. Where joins successive conditions with the shared WhereOperator.
 * GetSql stitches the clauses together line by line, dropping WHERE and ORDER BY when nothing was
 * added. A static helper doubles backslashes when the global active database is MySQL.
 */
using System.Text;
using Helium.App.Models;
using Helium.Core;

namespace Helium.App.Models.Helpers
{
    public enum SqlOperator
    {
        AND,
        OR
    }

    public class SqlQueryBuilder
    {
        private StringBuilder _select { get; set; }
        public StringBuilder _from { get; set; }
        public StringBuilder _where { get; set; }
        public StringBuilder _orderBy { get; set; }
        /// <summary>
        /// Read on each Where call, so changing it affects only conditions added afterwards.
        /// </summary>
        public SqlOperator WhereOperator { get; set; }

        public SqlQueryBuilder()
        {
            _select = new StringBuilder("SELECT ");
            _from = new StringBuilder("FROM ");
            _where = new StringBuilder("WHERE ");
            _orderBy = new StringBuilder("ORDER BY ");
            //Set our default to AND
            WhereOperator = SqlOperator.AND;         
        }

        /// <summary>
        /// Appends the text as is with no separator, so callers supply any commas; From and OrderBy
        /// behave the same way.
        /// </summary>
        public void Select(string selectString)
        {
            _select.Append(selectString);
        }

        public void From(string fromString)
        {
            _from.Append(fromString);
        }

        /// <summary>
        /// Null or empty conditions are ignored. Once a condition exists, later ones get the
        /// operator in front, so a=1 then b=2 under OR gives WHERE a=1 OR b=2.
        /// </summary>
        public void Where(string whereString)
        {
            if (string.IsNullOrEmpty(whereString))
            {
                return;
            }

            if (_where.Length > 7)
            {
                _where.Append(AppendOperator());
            }
            _where.Append(whereString);
        }

        public string Select()
        {
            return _select.ToString();
        }

        public string From()
        {
            return _from.ToString();
        }

        public string Where()
        {
            // Returns only the conditions, with the WHERE keyword text removed.
            return _where.ToString().Replace("WHERE","");
        }

        private string AppendOperator()
        {
            return string.Format(" {0} ", WhereOperator.ToString());
        }

        public void OrderBy(string orderbyString)
        {
            _orderBy.Append(orderbyString);
        }

        public string GetSql()
        {
            StringBuilder sql = new StringBuilder();

            sql.AppendLine(_select.ToString());
            sql.AppendLine(_from.ToString());
            // "WHERE " is six characters; with no conditions added the clause is left out.
            sql.AppendLine(_where.Length > 6 ? _where.ToString() : "");
            sql.AppendLine(_orderBy.Length > 9 ? _orderBy.ToString() : "");
            return sql.ToString();
        }

        /// <summary>
        /// Outside MySQL the input comes back unchanged. For MySQL, a\b becomes a\\b, or a\\\\b for
        /// a LIKE pattern, where the backslash is escaped once more.
        /// </summary>
        public static string FixBackslashForMySql(string data,bool isLikeQuery = false)
        {
            //If we are using mysql then replace slashes else just return the regular data
            if (HeliumGlobal.Instance.ActiveDatabaseType == Helium.Abstractions.Types.DatabaseTypes.MySQL)
            {
                string fixedString = string.Empty;

                if (!isLikeQuery)
                {
                    fixedString = data.Replace("\\", "\\\\");
                }
                else
                {
                    //With a like we will need to double that
                    fixedString = data.Replace("\\", "\\\\\\\\");
                }
                
                return fixedString;
            }

            return data;
        }

        public bool HasValidSql()
        {
            // True once anything has been appended after the seven-character "SELECT " prefix.
            return _select.Length > 7;
        }
    }
}
