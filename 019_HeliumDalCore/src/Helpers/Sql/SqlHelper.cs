/*
 * Generates SQL text for CREATE TABLE, for SELECT with a row limit and for parameterized INSERT,
 * shaping the output to the DatabaseType property. GetCreateTableSql builds one line per
 * TableField through BuildCreateTableFieldSql. That method combines the column name, a type from
 * BuildFieldType, identity or autoincrement syntax, nullability and default. GetCreateTableSql
 * then appends each ForeignKeyConstraint clause. Names, values and queries are spliced in as
 * given, without quoting, except two MySQL column names that are wrapped in backticks. Set
 * DatabaseType before calling, since every dialect choice reads it.
 */
using Helium.Abstractions.Types;
using System.Collections.Generic;
using System.Linq;
using System.Text;

namespace Helium.Dal.Core.Helpers.Sql
{
    public class SqlHelper
    {
        public DatabaseTypes DatabaseType { get; set; }

        public string GetCreateTableSql(string table, List<TableField> tableRows, List<ForeignKeyConstraint> foreignKeyConstraints = null)
        {
            var sb = new StringBuilder();

            sb.AppendLine($"CREATE TABLE {table} (");

            for (int i = 0; i < tableRows.Count; i++)
            {
                sb.Append(BuildCreateTableFieldSql(tableRows[i]));
                // Every column but the last gets a trailing comma, and the last one does too when
                // constraints follow. For example, columns Id and Name plus one constraint give
                // "Id …,", "Name …," and then the constraint with no comma. A null tableRows
                // throws at Count.
                if (i < tableRows.Count - 1 || (foreignKeyConstraints?.Count > 0))
                {
                    sb.Append(",");
                }

                sb.Append("\r\n");
            }

            if (foreignKeyConstraints?.Count > 0)
            {
                for (int i = 0; i < foreignKeyConstraints.Count; i++)
                {
                    sb.Append(BuildForeignKeyConstraintSql(foreignKeyConstraints[i]));
                    if (i < foreignKeyConstraints.Count - 1)
                    {
                        sb.Append(",");
                    }
                    sb.Append("\r\n");
                }
            }

            sb.AppendLine(")");

            // MySQL tables get the InnoDB engine and a utf8 charset after the closing parenthesis;
            // other dialects get nothing extra.
            if (DatabaseType == DatabaseTypes.MySQL)
            {
                sb.AppendLine("ENGINE=INNODB DEFAULT CHARSET = utf8");
            }

            return sb.ToString();
        }

        /// <summary>
        /// The query is everything after SELECT, such as "* FROM t". A null or non-positive limit
        /// adds nothing, since a lifted comparison with null is false. With limit 5, SQL Server and
        /// SQL Server Compact give "SELECT TOP 5 * FROM t", while MySQL and SQLite give "SELECT *
        /// FROM t LIMIT 0,5". Any other type ignores the limit.
        /// </summary>
        public string GetSelectSql(string query, int? limit = null)
        {
            var sb = new StringBuilder();

            sb.Append("SELECT");

            if (limit > 0)
            {
                if (DatabaseType == DatabaseTypes.SQLServer || DatabaseType == DatabaseTypes.SQLServerCompact)
                {
                    sb.Append($" TOP {limit}");
                }
            }

            sb.Append($" {query}");


            if (limit > 0 && (DatabaseType == DatabaseTypes.MySQL || DatabaseType == DatabaseTypes.SQLite))
            {
                sb.Append($" LIMIT 0,{limit}");
            }

            return sb.ToString();
        }

        /// <summary>
        /// Builds the SQL for an insert statement.
        /// </summary>
        public string GetInsertSql(string table, List<string> fields)
        {
            var sb = new StringBuilder();

            // Each parameter is named after its field. Fields A and B on table T give "INSERT INTO
            // T (A, B) VALUES (@A, @B)", so callers must add parameters @A and @B. DatabaseType
            // does not affect this statement.
            string joinStr = string.Join(", ", fields);
            string paramJoin = string.Join(", ", fields.Select(param => $"@{param}"));


            sb.Append($"INSERT INTO {table} ({joinStr}) VALUES ({paramJoin})");

            return sb.ToString();
        }

        /// <summary>
        /// Does a case-insensitive, current-culture match for the two column names that get
        /// backticks in MySQL output; any other name is written bare.
        /// </summary>
        private bool IsBacktickField(string fieldName)
        {
            var stringComparison = System.StringComparison.CurrentCultureIgnoreCase;

            if (fieldName.Equals("System", stringComparison) || fieldName.Equals("Grouping", stringComparison))
            {
                return true;
            }

            return false;
        }

        private string BuildCreateTableFieldSql(TableField tableField)
        {
            var sb = new StringBuilder();

            if (DatabaseType == DatabaseTypes.MySQL)
            {
                if (IsBacktickField(tableField.Name))
                {
                    sb.Append($"  `{tableField.Name}`");
                }
                else
                {
                    sb.Append($"  {tableField.Name}");
                }
            }
            else
            {
                sb.Append($"  {tableField.Name}");
            }

            // The type text starts with a space, so it joins the name directly.
            sb.Append(BuildFieldType(tableField.FieldType, tableField.FieldLength));

            // SQLite handles primary key and autoincrement correctly only this way
            if (DatabaseType == DatabaseTypes.SQLite && tableField.PrimaryKey)
            {
                sb.Append(" PRIMARY KEY");

                if (tableField.AutoIncrement)
                {
                    sb.Append(" AUTOINCREMENT");
                }

            } else
            {
                // On SQLite, a non-key column flagged AutoIncrement gets no keyword at all. For
                // example, an Integer key Id with AutoIncrement and no nulls gives "Id INT
                // IDENTITY (1,1) NOT NULL PRIMARY KEY" on SQL Server and "Id INTEGER PRIMARY KEY
                // AUTOINCREMENT NOT NULL" on SQLite.
                if (tableField.AutoIncrement)
                {
                    if (DatabaseType == DatabaseTypes.SQLServer || DatabaseType == DatabaseTypes.SQLServerCompact)
                    {
                        sb.Append(" IDENTITY (1,1)");
                    }                    
                }

                if (tableField.AutoIncrement && DatabaseType == DatabaseTypes.MySQL)
                {
                    sb.Append(" AUTO_INCREMENT");
                }
            }

                      

            sb.Append(GetNullValue(tableField.AcceptNull));

            // DefaultValue is inserted verbatim, so a string default must carry its own quotes.
            if (!string.IsNullOrEmpty(tableField.DefaultValue))
            {
                sb.Append($" DEFAULT {tableField.DefaultValue}");
            }

            // Outside SQLite the key marker comes last, after nullability and default.
            if (DatabaseType != DatabaseTypes.SQLite && tableField.PrimaryKey)
            {
                sb.Append(" PRIMARY KEY");
            }

            return sb.ToString();
        }

        /// <summary>
        /// For example, name FK_A, field B, table C and column D with delete cascade give
        /// "CONSTRAINT FK_A FOREIGN KEY (B)", then "  REFERENCES C (D)" and "  ON DELETE CASCADE",
        /// each on its own line.
        /// </summary>
        private string BuildForeignKeyConstraintSql(ForeignKeyConstraint foreignKeyConstraint)
        {
            StringBuilder sb = new StringBuilder();
            sb.AppendLine($"CONSTRAINT {foreignKeyConstraint.Name} FOREIGN KEY ({foreignKeyConstraint.FieldName})");
            sb.Append($"  REFERENCES {foreignKeyConstraint.ForeignTable} ({foreignKeyConstraint.ForeignFieldName})");

            if (foreignKeyConstraint.CascadeOnDelete)
            {
                sb.Append("\r\n  ON DELETE CASCADE");
            }

            if (foreignKeyConstraint.CascadeOnUpdate)
            {
                sb.Append("\r\n  ON UPDATE CASCADE");
            }

            return sb.ToString();
        }

        private string BuildFieldType(FieldType fieldType, int fieldLength)
        {
            // An integer field in Sql Server (.sdf file) cannot use a primary key as it becomes
            // a decimal field implicitly, so we force the use of INT instead
            if (fieldType == FieldType.Integer)
            {
                // SQLite accepts AUTOINCREMENT only on a column declared INTEGER PRIMARY KEY, so
                // it gets INTEGER; every other dialect gets INT.
                switch (DatabaseType)
                {
                    case DatabaseTypes.SQLite:
                        return " INTEGER";
                }
                return " INT";
            }

            if (fieldType == FieldType.SmallInt)
            {
                return " SMALLINT";
            }

            if (fieldType == FieldType.TinyInt)
            {
                // MySQL tiny integers are made unsigned; other dialects keep plain TINYINT.
                if (DatabaseType == DatabaseTypes.MySQL)
                {
                    return " TINYINT UNSIGNED";
                }
                else
                {
                    return " TINYINT";
                }
            }

            if (fieldType == FieldType.Float)
            {
                return " FLOAT";
            }

            if (fieldType == FieldType.Image)
            {
                if (DatabaseType == DatabaseTypes.MySQL)
                {
                    return " LONGBLOB";
                }
                else
                {
                    return " IMAGE";
                }
            }

            // Varchar and NVarchar both become NVARCHAR, and fieldLength is used only here.
            if (fieldType == FieldType.Varchar || fieldType == FieldType.NVarchar)
            {
                return $" NVARCHAR({fieldLength})";
            }

            if (fieldType == FieldType.NText)
            {
                if (DatabaseType == DatabaseTypes.MySQL)
                {
                    return " TEXT";
                }
                else
                {
                    return " NTEXT";
                }
            }

            if (fieldType == FieldType.DateTime)
            {
                return " DATETIME";
            }

            // Reached only by a FieldType value outside the nine named members, which leaves the
            // column with no type.
            return string.Empty;
        }

        /// <summary>
        /// Every column states NULL or NOT NULL explicitly.
        /// </summary>
        private string GetNullValue(bool accepNull)
        {
            if (accepNull == true)
            {
                return " NULL";
            }

            return " NOT NULL";
        }
    }

    /// <summary>
    /// Describes one column for GetCreateTableSql; Name and DefaultValue are emitted exactly as
    /// given.
    /// </summary>
    public class TableField
    {
        public string Name { get; set; }
        public FieldType FieldType { get; set; }
        public int FieldLength { get; set; }
        public bool PrimaryKey { get; set; }
        public bool AutoIncrement { get; set; }
        public bool AcceptNull { get; set; }
        public string DefaultValue { get; set; }
    }

    /// <summary>
    /// Describes one foreign key clause; its names are written into the SQL unquoted.
    /// </summary>
    public class ForeignKeyConstraint
    {
        public string Name { get; set; }
        public string FieldName { get; set; }
        public string ForeignTable { get; set; }
        public string ForeignFieldName { get; set; }
        public bool CascadeOnDelete { get; set; }
        public bool CascadeOnUpdate { get; set; }
    }

    public enum FieldType
    {
        Integer,
        Varchar,
        NVarchar,
        Image,
        TinyInt,
        NText,
        DateTime,
        SmallInt,
        Float
    }
}
