/*
 * Plain data holder for a backup: optional connection data, a local database name, and four
 * independent boolean flags.
 */
using Helium.Models;

namespace Helium.App.Types;

public class BackupHolder
{
    public ConnectionData? ConnectionData { get; set; }

    public string LocalDatabaseName { get; set; }

    public bool UserSettings { get; set; }

    public bool Database { get; set; }

    public bool Pictures { get; set; }

    public bool Scripts { get; set; }
}
