/*
 * Creates a new SQLite database file in a Databases folder under the application root, points the
 * shared connection settings at it, and saves those settings to the database settings file.
 */
using System;
using System.IO;
using Helium.Abstractions.Interfaces;
using Helium.App.Dal.Helpers;
using Helium.App.Models;
using Helium.App.Models.Helpers;
using Helium.App.Models.Types;
using Helium.Business.Interfaces;
using Helium.Core.Utils;
using Helium.Dal.Core.Abstractions.Interfaces;
using Helium.Dal.Core.Helpers;
using Helium.Dal.Core.Repositories;
using Helium.Abstractions.Types;
using IConnectionData = Helium.Dal.Core.Abstractions.Interfaces.IConnectionData;

namespace Helium.Business;

public class CreateDatabaseBusiness : ICreateDatabaseBusiness
{
    public IConnectionData CreateNewDefaultDatabase(IConnectionProps connectionProps, IImLog logger, IFromGenerator fromGenerator, bool forceNewName = false)
    {
        string app = Path.Combine(TalrofenHelpers.AppRootFolder, "Databases\\");

        if (!Directory.Exists(app))
        {
            Directory.CreateDirectory(app);
        }

        string path = Path.Combine(app, "default.db");

        // Without forceNewName the default.db path is used even if the file exists; with it, an
        // existing default.db is left alone and a GUID-named file is used.
        if (forceNewName && File.Exists(path))
        {
            path = Path.Combine(app, Guid.NewGuid() + ".db");
        }

        string databaseSettingsFile = TalrofenHelpers.DatabaseSettingsFile;

        // The shared connection data is changed before creation, so the settings saved below name
        // the new file.
        ConnectionDataManager instance = ConnectionDataManager.Instance;
        instance.ConnectionData.Filename = path;
        instance.ConnectionData.DatabaseType = DatabaseTypes.SQLite;

        var databaseHelpers = new DatabaseHelpers(null);

        var createDatabaseRepository = new CreateDatabaseRepository(new CreateDatabaseHelper(databaseHelpers)
        {
            DatabaseType = instance.ConnectionData.DatabaseType
        }, databaseHelpers, HeliumGlobal.Instance, connectionProps, logger, fromGenerator);

        createDatabaseRepository.CreateDatabase(instance.ConnectionData, false);

        try
        {
            // A failure to save the settings is swallowed; the database stays created and is still
            // returned.
            instance.SaveToFile(databaseSettingsFile);
        }
        catch
        {
        }

        // A new object with the same file and type is returned, not the shared instance.
        return new ConnectionData
        {
            Filename = path,
            DatabaseType = DatabaseTypes.SQLite,
        };
    }
}
