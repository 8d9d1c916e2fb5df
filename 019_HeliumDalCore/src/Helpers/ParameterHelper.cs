/*
 * Copies provider-neutral DatabaseParameter lists onto ADO.NET commands for SQL Server, MySQL,
 * SQLite and PostgreSQL, picking the provider from dbType and casting the command to match. When
 * the cast fails, the method returns without touching the command, and a dbType outside these four
 * does nothing. The two Add methods create parameters, while UpdateCommandParameters only
 * overwrites the values of parameters already present, so a command filled once can be run again
 * with new values.
 */
using System;
using System.Collections.Generic;
using System.Data.Common;
using Helium.Abstractions.Types;
using ZalreLia.Abstractions.Types;
using MySqlConnector;
using Microsoft.Data.SqlClient;
using Microsoft.Data.Sqlite;
using Npgsql;

namespace Helium.Dal.Core.Helpers;

public static class ParameterHelper
{

	public static void AddParameters(this DbCommand command, IEnumerable<DatabaseParameter> dbParameters, DatabaseTypes dbType)
	{
		if (dbParameters == null)
		{
			return;
		}

		switch (dbType)
		{
			case DatabaseTypes.SQLServer:
				var sqlCommand = command as SqlCommand;

				if (sqlCommand == null)
					return;

				foreach (var param in dbParameters)
				{
					sqlCommand.Parameters.AddWithValue(param.Key, param.Value);
				}
				break;
			case DatabaseTypes.MySQL:
				var mySqlCommand = command as MySqlCommand;

				if (mySqlCommand == null)
					return;

				foreach (var param in dbParameters)
				{
					mySqlCommand.Parameters.AddWithValue(param.Key, param.Value);
				}
				break;
			case DatabaseTypes.SQLite:
				var sqliteCommand = command as SqliteCommand;

				if (sqliteCommand == null)
					return;

				foreach (var param in dbParameters)
				{
					// Only the SQLite branch maps a null value to DBNull.Value; the other
					// providers receive the value as given.
					sqliteCommand.Parameters.AddWithValue(param.Key, param.Value ?? DBNull.Value);
				}
				break;
			case DatabaseTypes.PostgreSQL:
				var npgCommand = command as NpgsqlCommand;

				if (npgCommand == null)
					return;

				foreach (var param in dbParameters)
				{
					npgCommand.Parameters.AddWithValue(param.Key, param.Value);
				}
				break;
		}
	}

	public static void AddParametersWithSizeCheck(this DbCommand command, IEnumerable<DatabaseParameter> dbParameters, DatabaseTypes dbType)
	{
		if (dbParameters == null)
		{
			return;
		}

		switch (dbType)
		{
			case DatabaseTypes.SQLServer:
				var sqlCommand = command as SqlCommand;

				if (sqlCommand == null)
					return;

				foreach (var param in dbParameters)
				{
					// A positive Size fixes the SQL type and length: 100 gives NVarChar(100) and
					// 300 gives NText. Zero or less falls back to inferring the type from the
					// value.
					if (param.Size > 0)
					{
						var sqlType = param.Size < 256 ? System.Data.SqlDbType.NVarChar : System.Data.SqlDbType.NText;
						sqlCommand.Parameters.Add(param.Key, sqlType, param.Size).Value = param.Value;
					}
					else
					{
						sqlCommand.Parameters.AddWithValue(param.Key, param.Value);
					}
				}
				break;
			case DatabaseTypes.MySQL:
				var mySqlCommand = command as MySqlCommand;

				if (mySqlCommand == null)
					return;

				foreach (var param in dbParameters)
				{
					mySqlCommand.Parameters.AddWithValue(param.Key, param.Value);
				}
				break;
			case DatabaseTypes.SQLite:
				var sqliteCommand = command as SqliteCommand;

				if (sqliteCommand == null)
					return;

				foreach (var param in dbParameters)
				{
					var name = param.Key;
					// Only an exact, case-sensitive "@isva" key is renamed; every other key passes
					// through unchanged.
					if (name == "@isva")
					{
						name = "@IsVA";
					}

					sqliteCommand.Parameters.AddWithValue(name, param.Value ?? DBNull.Value);
				}
				break;
			case DatabaseTypes.PostgreSQL:
				var npgCommand = command as NpgsqlCommand;

				if (npgCommand == null)
					return;

				foreach (var param in dbParameters)
				{
					npgCommand.Parameters.AddWithValue(param.Key, param.Value);
				}
				break;
		}
	}

	public static void UpdateCommandParameters(IEnumerable<DatabaseParameter> dbParameters, DbCommand command, DatabaseTypes dbType)
	{
		// There is no null check here, so dbParameters must not be null, because the loops
		// enumerate it directly.
		switch (dbType)
		{
			case DatabaseTypes.SQLServer:
				var sqlCommand = command as SqlCommand;

				if (sqlCommand != null)
				{
					foreach (var param in dbParameters)
					{
						// Keys missing from the command are skipped silently, so this method
						// cannot add parameters, and names must match those used when the
						// parameters were added.
						if (sqlCommand.Parameters.Contains(param.Key))
						{
							sqlCommand.Parameters[param.Key].Value = param.Value;
						}
					}
				}
				break;
			case DatabaseTypes.MySQL:
				var mySqlCommand = command as MySqlCommand;

				if (mySqlCommand != null)
				{
					foreach (var param in dbParameters)
					{
						if (mySqlCommand.Parameters.Contains(param.Key))
						{
							mySqlCommand.Parameters[param.Key].Value = param.Value;
						}
					}
				}
				break;
			case DatabaseTypes.SQLite:
				var sqliteCommand = command as SqliteCommand;

				if (sqliteCommand != null)
				{
					foreach (var param in dbParameters)
					{
						if (sqliteCommand.Parameters.Contains(param.Key))
						{
							// Unlike the Add methods, a null value here is stored as null rather
							// than DBNull.Value.
							sqliteCommand.Parameters[param.Key].Value = param.Value;
						}
					}
				}
				break;
			case DatabaseTypes.PostgreSQL:
				var npgCommand = command as NpgsqlCommand;

				if (npgCommand != null)
				{
					foreach (var param in dbParameters)
					{
						if (npgCommand.Parameters.Contains(param.Key))
						{
							npgCommand.Parameters[param.Key].Value = param.Value;
						}
					}
				}
				break;
		}
	}
}
