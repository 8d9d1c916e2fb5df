/*
 * Prepares the database at start-up. It loads the connection settings, upgrades the database
 * unless it is too old, validates its structure, and checks the SQL Server version when that
 * engine is used. Finally it starts housekeeping in the background. Problems found along the way
 * are logged and shown in message boxes, and Init keeps going. Only the upgrade step catches
 * exceptions.
 */
using System;
using System.Threading.Tasks;
using System.Windows;
using Helium.Abstractions.Interfaces;
using Helium.Business;
using Helium.Business.Interfaces;
using Helium.App.Dal.Helpers;
using Helium.App.Helpers;
using Helium.App.Infrastructure.Bootstrapper;
using Helium.Core.Utils;
using Helium.Dal.Core.Abstractions.Interfaces;
using IConnectionData = Helium.Dal.Core.Abstractions.Interfaces.IConnectionData;
using Helium.Abstractions.Types;

namespace Helium.App.Infrastructure.Startup;

public class ValidateDatabase : IValidateDatabase
{
    private readonly IDatabaseBusiness _databaseBusiness;
    private readonly ICreateDatabaseHelper _createDatabaseHelper;
    private readonly IImLog logger;
    private readonly IConnectionData connectionData;

    public ValidateDatabase(IDatabaseBusiness databaseBusiness, ICreateDatabaseHelper createDatabaseHelper, IImLog logger, IConnectionData connectionData)
    {
        _databaseBusiness = databaseBusiness;
        _createDatabaseHelper = createDatabaseHelper;
        this.logger = logger;
        this.connectionData = connectionData;
    }

    public void Init()
    {
        logger.Debug("Loading database settings.");

        // Runs first, because every step below reads the database type and settings from
        // ConnectionDataManager.Instance.ConnectionData.
        connectionData.LoadDatabaseSettings();

        _createDatabaseHelper.DatabaseType = ConnectionDataManager.Instance.ConnectionData.DatabaseType;
        logger.Info($"Database type: {ConnectionDataManager.Instance.ConnectionData.DatabaseType}");

        // An error from the age check or the upgrade is shown as its message only and does not
        // stop the validation that follows.
        try
        {
            if (_databaseBusiness.IsOldDatabase(ConnectionDataManager.Instance.ConnectionData))
            {
                logger.Error("Database is too old to upgrade.");
                MessageBox.Show(TranslationHelper.GetString("Library_DatabaseTooOld"));
            }
            else
            {
                logger.Debug("Upgrading database if necessary.");
                _databaseBusiness.UpgradeDatabase(ConnectionDataManager.Instance.ConnectionData);
            }
        }
        catch (Exception ex)
        {
            MessageBox.Show(ex.Message);
        }

        logger.Debug("Validating database.");
        // A null or empty message means the database passed validation.
        _databaseBusiness.ValidateDatabase(out var message);

        if (!string.IsNullOrEmpty(message))
        {
            logger.Error("Invalid database: " + message);
            MessageBox.Show("Invalid database: " + message +
                            "\n\nYou should create a new database and contact support for further assistance with your old database.");
        }

        if (ConnectionDataManager.Instance.ConnectionData.DatabaseType == DatabaseTypes.SQLServer)
        {
            logger.Debug("Validate SQL Server version.");
            if (!_databaseBusiness.ValidateSqlServerDatabase())
            {
                logger.Error("Using too old SQL server");
                MessageBox.Show("You are using an too old Sql Server version.\n\nYou should upgrade your SqlServer database engine to at least version 2014 to avoid issues.");
            }
        }

        logger.Debug("Housekeeping database.");
        // The task is not awaited. Init returns while housekeeping runs on a pool thread, and Init
        // never sees an exception raised there.
        Task.Run(async () =>
        {
            // Dependencies are resolved inside the task from the service locator rather than taken
            // from the constructor.
            IFromGenerator fromGenerator =
                ServiceLocator.Instance.Resolve<IFromGenerator>();

            GeneralBusiness generalBusiness = GeneralBusiness.GeneralBusinessFactory(
                    ServiceLocator.Instance.Resolve<IConnectionProps>(),
                    ServiceLocator.Instance.Log,
                    fromGenerator
                );

            // The housekeeping steps run one after another, each awaited before the next starts.
            await generalBusiness.HouseKeepRatingsAsync();

            await generalBusiness.HouseKeepReleaseTypesAsync();

            await generalBusiness.HouseKeepNullSettingKeysAsync();

            await ServiceLocator.Instance.Resolve<IUpdateDetailRepository>()
                .HousekeepGenresAndLabelsAsync();
        });
    }
}
