/*
 * Builds the Autofac container for the launcher: configuration access, licensing, data access,
 * logging, the Windows service wrapper, view models, connection properties, shared GlobalState and
 * exception reporting. Registrations without a lifetime setting use Autofac's default of a new
 * instance per resolution. Of the registrations made directly here, only the license manager,
 * GlobalState and the fallback exception reporting service are single instances. The built
 * container is returned for the caller to keep and resolve from.
 */
using System.IO;
using Autofac;
using Helium.Abstractions.Interfaces;
using Helium.Api.Configuration;
using Helium.Api.Dal.Core;
using Helium.Api.Dal.Core.V4;
using Helium.Api.Dal.Core.V4.Base;
using Helium.Api.Logic.Services.Logging;
using Helium.Api.Models;
using Helium.Api.Models.Interfaces;
using Helium.Api.Models.Interfaces.Data;
using Helium.Api.Models.Interfaces.StreamerConfiguration;
using Helium.Api.Models.V4.Settings;
using Helium.Api.Models.V4.Types;
using Helium.Api.Models.Types;
using Helium.Api.Utils.Helpers;
using Helium.Core.Utils;
using Helium.Dal.Core;
using Helium.Dal.Core.Abstractions.Interfaces;
using Helium.Dal.Core.Helpers;
using Helium.Dal.Core.Repositories;
using Helium.Dal.Core.Repositories.Base;
using Helium.ErrorReporting;
using Helium.ErrorReporting.Autofac;
using Helium.ErrorReporting.Configuration;
using ImLicenseManager;
using Streamer.Launcher.Infrastructure.ExceptionReporting;
using Streamer.Launcher.Infrastructure.Helpers;
using Streamer.Launcher.Interfaces;
using Streamer.Launcher.Models;
using Streamer.Launcher.Services;
using Streamer.Launcher.ViewModels;
using Streamer.Launcher.Wpf.ViewModels;
using FileSystemHelper = Helium.Api.Utils.Helpers.FileSystemHelper;
using IConnection = Helium.Dal.Core.Abstractions.Interfaces.IConnection;
using IConnectionData = Helium.Dal.Core.Abstractions.Interfaces.IConnectionData;
using PasswordProvider = Helium.Core.Utils.PasswordProvider;

namespace Streamer.Launcher.Infrastructure.IoC
{
    public class AppRegistration
    {
        public static IContainer Register()
        {
            var appDataFolder = FileSystemHelper.GetAppDataFolder();
            // The same config.json path, inside the folder returned by
            // FileSystemHelper.GetAppDataFolder, backs all three ApiConfiguration registrations
            // below.
            var configFilename = Path.Combine(appDataFolder, "config.json");

            var builder = new ContainerBuilder();

            // Each interface has its own lambda, so resolving IApiConfigurationPersistence,
            // IConnectionData and IApiConfiguration yields separate ApiConfiguration objects over
            // the same file.
            builder
                .Register(c => new ApiConfiguration(configFilename))
                .As<IApiConfigurationPersistence>();

            //Config Data
            builder
                .Register(c => new ApiConfiguration(configFilename))
                .As<IConnectionData>();

            builder
                .Register(c => new ApiConfiguration(configFilename))
                .As<IApiConfiguration>();

            // One license manager is shared across the whole application, and the profile code is
            // passed to it when it is created.
            builder.Register(c => new ImLicenseManager.ImLicenseManager(LicenseProfileCode.IsMusicArrangerQuick))
                .As<IImLicenseManager>()
                .SingleInstance();

            //Services
            builder
                .RegisterType<Helpers.SettingsHelper>()
                .As<ISettingsHelper>();

            builder
                .RegisterType<LogService>()
                .As<IImLog>();

            builder
                .RegisterType<UserDataAccess>()
                .As<IUserDataAccess>();

            builder
                .RegisterType<GeneralDataAccess>()
                .As<IGeneralDataAccess>();

            builder
                .RegisterType<ExtendedLogging>()
                .As<IExtendedLogging>();

            builder
                .RegisterType<Connection>()
                .As<IConnection>();

            builder
                .RegisterType<PasswordProvider>()
                .As<IPasswordProvider>();

            builder
                .RegisterType<LauncherExceptionLess>()
                .As<IExceptionLess>();

            builder
                .RegisterType<RepositoryBaseNew>()
                .As<IRepositoryBase>();

            builder
                .RegisterType<DataAccessBase>()
                .As<IDataAccessBase>();

            builder.RegisterType<WindowsService>()
                    .As<IWindowsService>();

            builder.RegisterType<CreateDatabaseRepository>()
                .As<ICreateDatabaseRepository>();

            builder.RegisterType<CreateDatabaseHelper>()
                .As<ICreateDatabaseHelper>();

            builder.RegisterType<DatabaseHelpers>()
                .As<IDatabaseHelpers>();

            builder
                .RegisterType<ExtendedLogging>()
                .As<IExtendedLogging>();

            builder.RegisterType<ExtractArtistSettings>()
                .As<IExtractArtistSettings>();

            builder.RegisterType<Helium.Core.Utils.FromGenerator>()
                .As<IFromGenerator>();

            // View models are registered as their own concrete types, so they are resolved by
            // class, as ViewModelResolver does through App.Container.
            builder
                .RegisterType<MainWindowViewModel>();

            builder.RegisterType<GeneralPageViewModel>();

            builder.RegisterType<SettingsPageViewModel>();

            builder.RegisterType<DatabasePageViewModel>();

            builder.RegisterType<OpenDatabaseWindowViewModel>();

            builder.RegisterType<CreateDatabaseWindowViewModel>();

            builder.RegisterType<LicensePageViewModel>();

            builder.RegisterType<UnlockWindowViewModel>();

            // Connection properties are fixed here at PostgreMaxPools 100 and PostgreTimeout 30,
            // with a new StreamerConnectionProps created for each resolution.
            builder.Register(c => new StreamerConnectionProps { PostgreMaxPools = 100, PostgreTimeout = 30 })
                .As<IConnectionProps>();

            // A single instance, so every view model that takes GlobalState shares the same port,
            // SSL and service-running values.
            builder.RegisterType<GlobalState>()
                .SingleInstance();

            // Register ExceptionReporting module (only if configuration is available)
            var configuration = ExceptionReportingConfig.BuildConfiguration();
            // Exception reporting depends on configuration read at startup. When options are
            // returned, the module supplies the reporting services. When they are null, a
            // NullExceptionReportingService instance is registered instead, so
            // IExceptionReportingService can still be resolved.
            var exceptionReportingOptions = ExceptionReportingConfig.BuildExceptionReportingOptions(configuration);

            if (exceptionReportingOptions != null)
            {
                var exceptionReportingModule = new ExceptionReportingModule(exceptionReportingOptions);
                builder.RegisterModule(exceptionReportingModule);
            }
            else
            {
                // Fallback: Register null exception reporting service if configuration is not available
                builder.RegisterInstance(new NullExceptionReportingService())
                    .As<IExceptionReportingService>()
                    .SingleInstance();
            }

            // Build finalizes the registrations; nothing added to the builder after this point
            // becomes part of the returned container.
            return builder.Build();
        }
    }
}
