using Helium.Abstractions.Constants;
using Helium.Abstractions.Interfaces;
using Helium.App.Dal.Repositories.Sql;
using Helium.Core.Utils;
using Helium.Dal.Core.Abstractions.Interfaces;
using Helium.Dal.Core.Repositories.Base;
using IConnection = Helium.Dal.Core.Abstractions.Interfaces.IConnection;
using IConnectionData = Helium.Dal.Core.Abstractions.Interfaces.IConnectionData;

namespace Helium.App.Dal.Repositories;

/// <summary>
/// Tells whether a library database is at the version this build creates (HeliumDbConstants) and upgrades it.
/// The tree holds upgrade steps only up to 12.00 (the older GeneralRepository); the steps from 12.00 on are not
/// part of it, so a database at another version than the current one is refused with its version named.
/// </summary>
public class UpgradeDatabaseRepository : RepositoryBase
{
    private readonly ICreateDatabaseHelper _createDatabaseHelper;

    public UpgradeDatabaseRepository(IConnection connection, IExtendedLogging extendedLogging, ICreateDatabaseHelper createDatabaseHelper,
        IConnectionProps connectionProps, IImLog log, IFromGenerator fromGenerator)
        : base(connection, log, extendedLogging, connectionProps, fromGenerator)
    {
        _createDatabaseHelper = createDatabaseHelper;
    }

    private string VersionOf(IConnectionData cd)
    {
        using var repo = new RepositoryBase(new Helium.Dal.Core.Connection(cd, ConnectionProps), Log, ExtendedLogging, ConnectionProps, FromGenerator);
        return repo.ExecuteScalarAsString(DatabaseSqlRepository.GetVersion());
    }

    public bool NeedsUpgrade(IConnectionData cd)
    {
        return VersionOf(cd) != HeliumDbConstants.CurrentDatabaseVersion();
    }

    public void UpgradeDatabase(IConnectionData cd)
    {
        var version = VersionOf(cd);
        if (version == HeliumDbConstants.CurrentDatabaseVersion())
            return;

        throw new NotSupportedException($"No upgrade step from database version {version} to {HeliumDbConstants.CurrentDatabaseVersion()} is part of this build.");
    }
}
