/*
 * Assembles an SQL SELECT statement from fragments appended piece by piece, keeping each clause in
 * its own buffer that starts with its keyword. Text is appended as given, without escaping or
 * separators, except that WHERE conditions are joined with the chosen operator. GetSql puts the
 * clauses on separate lines and adds the global filter as an extra condition when one is set.
 */
using System.Text;
using Helium.Abstractions.Types;

namespace Helium.Models.Helpers
{
    public class SqlQueryBuilder
    {
        private StringBuilder _select { get; set; }
        public StringBuilder _from { get; set; }
        public StringBuilder _where { get; set; }
        public StringBuilder _orderBy { get; set; }

        public SqlOperator WhereOperator { get; set; }

        public SqlQueryBuilder()
        {
            _select = new StringBuilder("SELECT ");
            _from = new StringBuilder("FROM ");
            _where = new StringBuilder("WHERE ");
            _orderBy = new StringBuilder("ORDER BY ");
            WhereOperator = SqlOperator.AND;
        }

        public void Select(string selectString)
        {
            _select.Append(selectString);
        }

        public void From(string fromString)
        {
            _from.Append(fromString);
        }

        public void Where(string whereString)
        {
            if (string.IsNullOrEmpty(whereString)) return;
            // "WHERE " is 6 characters, so once a condition of two or more characters is present,
            // later conditions get the operator first. For example, Where("a=1") followed by
            // Where("b=2") gives "WHERE a=1 AND b=2".
            if (_where.Length > 7) _where.Append(AppendOperator());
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
            // Every occurrence of WHERE is removed, not just the keyword, and the leading space
            // stays: "WHERE a=1" becomes " a=1".
            return _where.ToString().Replace("WHERE", "");
        }

        private string AppendOperator()
        {
            // The enum value is formatted by name, so AND becomes " AND ".
            return string.Format(" {0} ", WhereOperator);
        }

        public void OrderBy(string orderbyString)
        {
            _orderBy.Append(orderbyString);
        }

        /// <summary>
        /// With no conditions the WHERE clause is left out. ORDER BY is emitted only when
        /// something was added after its 9-character prefix.
        /// </summary>
        public string GetSql()
        {
            var sb = new StringBuilder();
            sb.AppendLine(_select.ToString());
            sb.AppendLine(_from.ToString());
            // When a global filter is set, the WHERE clause is always emitted, because the filter
            // itself is added as a condition.
            sb.AppendLine(string.IsNullOrEmpty(HeliumGlobal.Instance.GlobalFilter) ? (_where.Length > 6 ? _where.ToString() : "") : ApplyGlobalFilter());
            sb.AppendLine(_orderBy.Length > 9 ? _orderBy.ToString() : "");
            return sb.ToString();
        }

        public static string FixBackslashForMySql(string data, bool isLikeQuery = false)
        {
            if (HeliumGlobal.Instance.DatabaseType == DatabaseTypes.MySql)
            {
                var result = string.Empty;
                // MySQL reads a backslash as an escape, so each one is doubled; a LIKE pattern
                // unescapes it a second time, so there each one becomes four. For example, a\b
                // becomes a\\b, or a\\\\b in a LIKE query.
                if (!isLikeQuery)
                    result = data.Replace("\\", "\\\\");
                else
                    result = data.Replace("\\", "\\\\\\\\");
                return result;
            }
            return data;
        }


        private string ApplyGlobalFilter()
        {
            var compareTo = FixBackslashForMySql(HeliumGlobal.Instance.GlobalFilter);
            // The filter is added to the stored conditions, so it persists; the Contains check
            // keeps repeated GetSql calls from adding it again.
            if (!_where.ToString().Contains(compareTo)) Where(compareTo);
            return _where.ToString();
        }

        public bool HasValidSql()
        {
            // "SELECT " is 7 characters, so this is true once any select text has been appended.
            return (_select.Length > 7);
        }
    }
}
