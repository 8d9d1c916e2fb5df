using System.Data;
using Microsoft.Data.Sqlite;

namespace Helium.Dal.Core.Helpers;

public static class DbTransactionHelper
{
	/// <summary>
	/// Gets a database transaction. For a Sqlite connection the transaction is started as a deferred transaction.
	/// </summary>

	public static IDbTransaction BeginTransactionCompat(this IDbConnection connection)
	{
		// Sqlite transactions begin deferred here; every other provider gets its default
		// BeginTransaction.
		if (connection is SqliteConnection sqlite)
		{
			return sqlite.BeginTransaction(true);
		}

		return connection.BeginTransaction();
	}
}
