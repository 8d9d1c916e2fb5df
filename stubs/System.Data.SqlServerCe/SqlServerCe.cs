// Stand-in for System.Data.SqlServerCe (SQL Server Compact 4.0): not served by any registry and not
// runnable on .NET 10. Plain stand-in: opening a connection, running a command or creating/shrinking a
// database throws NotSupportedException. Members written from the callers in 019 and 049.
using System;
using System.Data;
using System.Data.Common;

namespace System.Data.SqlServerCe
{
    internal static class SqlCeNotAvailable
    {
        public static NotSupportedException Error() =>
            new NotSupportedException("SQL Server Compact is not available on this platform.");
    }

    public class SqlCeException : DbException
    {
        public SqlCeException(string message) : base(message)
        {
        }
    }

    public class SqlCeEngine : IDisposable
    {
        public SqlCeEngine(string connectionString)
        {
            LocalConnectionString = connectionString;
        }

        public string LocalConnectionString { get; set; }

        public void CreateDatabase() => throw SqlCeNotAvailable.Error();

        public void Shrink() => throw SqlCeNotAvailable.Error();

        public void Dispose()
        {
        }
    }

    public class SqlCeConnection : DbConnection
    {
        private ConnectionState _state = ConnectionState.Closed;

        public SqlCeConnection()
        {
        }

        public SqlCeConnection(string connectionString)
        {
            ConnectionString = connectionString;
        }

        public override string ConnectionString { get; set; }
        /// <summary>
        /// These three report empty strings here, whereas the provider's connection reports the
        /// database file and engine version.
        /// </summary>
        public override string Database => string.Empty;
        public override string DataSource => string.Empty;
        public override string ServerVersion => string.Empty;
        public override ConnectionState State => _state;

        public override void ChangeDatabase(string databaseName) => throw SqlCeNotAvailable.Error();
        public override void Close() => _state = ConnectionState.Closed;
        public override void Open() => throw SqlCeNotAvailable.Error();
        /// <summary>
        /// Starting a transaction always throws here, whereas the provider's connection supports
        /// transactions on an open database.
        /// </summary>
        protected override DbTransaction BeginDbTransaction(IsolationLevel isolationLevel) => throw SqlCeNotAvailable.Error();
        protected override DbCommand CreateDbCommand() => new SqlCeCommand(string.Empty, this);
    }

    public class SqlCeParameter : DbParameter
    {
        public override DbType DbType { get; set; }
        public override ParameterDirection Direction { get; set; }
        public override bool IsNullable { get; set; }
        public override string ParameterName { get; set; }
        public override int Size { get; set; }
        public override string SourceColumn { get; set; }
        public override bool SourceColumnNullMapping { get; set; }
        public override object Value { get; set; }
        public override void ResetDbType() => DbType = DbType.Object;
    }

    public class SqlCeParameterCollection : DbParameterCollection
    {
        private readonly System.Collections.Generic.List<DbParameter> _items = new System.Collections.Generic.List<DbParameter>();

        public SqlCeParameter AddWithValue(string parameterName, object value)
        {
            var p = new SqlCeParameter { ParameterName = parameterName, Value = value };
            _items.Add(p);
            return p;
        }

        public override int Count => _items.Count;
        public override object SyncRoot => _items;
        public override int Add(object value) { _items.Add((DbParameter)value); return _items.Count - 1; }
        public override void AddRange(Array values) { foreach (var v in values) Add(v); }
        public override void Clear() => _items.Clear();
        public override bool Contains(object value) => _items.Contains((DbParameter)value);
        public override bool Contains(string value) => IndexOf(value) >= 0;
        public override void CopyTo(Array array, int index) => ((System.Collections.ICollection)_items).CopyTo(array, index);
        public override System.Collections.IEnumerator GetEnumerator() => _items.GetEnumerator();
        public override int IndexOf(object value) => _items.IndexOf((DbParameter)value);
        public override int IndexOf(string parameterName) => _items.FindIndex(p => p.ParameterName == parameterName);
        public override void Insert(int index, object value) => _items.Insert(index, (DbParameter)value);
        public override void Remove(object value) => _items.Remove((DbParameter)value);
        public override void RemoveAt(int index) => _items.RemoveAt(index);
        public override void RemoveAt(string parameterName) => _items.RemoveAt(IndexOf(parameterName));
        protected override DbParameter GetParameter(int index) => _items[index];
        protected override DbParameter GetParameter(string parameterName) => _items[IndexOf(parameterName)];
        protected override void SetParameter(int index, DbParameter value) => _items[index] = value;
        protected override void SetParameter(string parameterName, DbParameter value) => _items[IndexOf(parameterName)] = value;
    }

    public class SqlCeCommand : DbCommand
    {
        private readonly SqlCeParameterCollection _parameters = new SqlCeParameterCollection();

        public SqlCeCommand()
        {
        }

        public SqlCeCommand(string commandText, SqlCeConnection connection)
        {
            CommandText = commandText;
            DbConnection = connection;
        }

        public new SqlCeParameterCollection Parameters => _parameters;

        public override string CommandText { get; set; }
        public override int CommandTimeout { get; set; }
        public override CommandType CommandType { get; set; }
        public override bool DesignTimeVisible { get; set; }
        public override UpdateRowSource UpdatedRowSource { get; set; }
        protected override DbConnection DbConnection { get; set; }
        protected override DbParameterCollection DbParameterCollection => _parameters;
        protected override DbTransaction DbTransaction { get; set; }

        public override void Cancel()
        {
        }

        public override int ExecuteNonQuery() => throw SqlCeNotAvailable.Error();
        public override object ExecuteScalar() => throw SqlCeNotAvailable.Error();
        public override void Prepare()
        {
        }

        protected override DbParameter CreateDbParameter() => new SqlCeParameter();
        protected override DbDataReader ExecuteDbDataReader(CommandBehavior behavior) => throw SqlCeNotAvailable.Error();
    }

    public class SqlCeDataAdapter : DbDataAdapter
    {
        public SqlCeDataAdapter(string selectCommandText, SqlCeConnection selectConnection)
        {
            SelectCommand = new SqlCeCommand(selectCommandText, selectConnection);
        }

        public event EventHandler<RowUpdatedEventArgs> RowUpdated;

        protected override void OnRowUpdated(RowUpdatedEventArgs value)
        {
            RowUpdated?.Invoke(this, value);
        }

        /// <summary>
        /// Both Update overloads throw here instead of writing changed rows back. Fill is left to
        /// the base adapter, which opens the connection first and so fails on Open.
        /// </summary>
        public override int Update(DataSet dataSet) => throw SqlCeNotAvailable.Error();

        public new int Update(DataTable dataTable) => throw SqlCeNotAvailable.Error();
    }

    public class SqlCeCommandBuilder : DbCommandBuilder
    {
        public SqlCeCommandBuilder(SqlCeDataAdapter adapter)
        {
            DataAdapter = adapter;
        }

        /// <summary>
        /// Neither command is built here. The provider's builder derives INSERT and UPDATE
        /// statements from the adapter's select command; here both calls throw instead.
        /// </summary>
        public new SqlCeCommand GetInsertCommand() => throw SqlCeNotAvailable.Error();

        public new SqlCeCommand GetUpdateCommand() => throw SqlCeNotAvailable.Error();

        protected override void ApplyParameterInfo(DbParameter parameter, DataRow row, StatementType statementType, bool whereClause)
        {
        }

        protected override string GetParameterName(int parameterOrdinal) => "@p" + parameterOrdinal;
        protected override string GetParameterName(string parameterName) => "@" + parameterName;
        protected override string GetParameterPlaceholder(int parameterOrdinal) => "@p" + parameterOrdinal;
        protected override void SetRowUpdatingHandler(DbDataAdapter adapter)
        {
        }
    }
}
