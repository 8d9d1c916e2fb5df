/*
 * Tells whether a database type stores its data in a file; only SQLite does.
 */
using Helium.Abstractions.Types;

namespace Helium.Api.Utils.Helpers;

public class DatabaseHelper {
  #region Methods

  public static bool IsFileBasedDatabase(DatabaseTypes databaseType) =>
    databaseType == DatabaseTypes.SQLite;

  #endregion
}
