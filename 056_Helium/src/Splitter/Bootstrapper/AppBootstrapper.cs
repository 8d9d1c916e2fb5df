namespace Helium.Splitter.Bootstrapper
{
    using System;
    using Autofac;
    using Helium.Abstractions.Interfaces;
    using Helium.Abstractions.Interfaces.WordReplacerCapitalizer;
    using Helium.App.Classes;
    using Helium.App.Classes.BassHelpers;
    using Helium.App.Infrastructure.Bootstrapper;
    using Helium.App.Models;
    using Helium.App.Types;
    using Helium.Core.Utils.Win.Convert;
    using Helium.ErrorReporting;
    using Helium.ErrorReporting.Autofac;
    using Helium.ErrorReporting.Configuration;
    using Helium.Splitter.Classes;
    using Helium.Splitter.Infrastructure.ExceptionReporting;

    /// <summary>
    /// Wires up the Autofac container for the Splitter application.
    /// Registers the Splitter's own lightweight <see cref="SplitterPlayer" /> as the <see cref="IBassPlayer" />.
    /// </summary>
    public static class AppBootstrapper
    {
        /// <summary>
        /// Configures the application by setting up the service locator.
        /// Optionally accepts a callback to customize the container builder before it is built,
        /// e.g. <c>AppBootstrapper.ConfigureApplication(b => b.RegisterType&lt;Foo&gt;().As&lt;IBar&gt;());</c>
        /// </summary>
        public static void ConfigureApplication(Action<ContainerBuilder>? customize = null)
        {
            // Register services and dependencies - take care if you change the sequence,
            // for example logging MUST be registered first, so that a crashing service can be logged
            var builder = new ContainerBuilder();

            // Exception reporting - registered first so that any crash during boot can be reported
            var exceptionReportingOptions = ExceptionReportingConfig.BuildExceptionReportingOptions(
                ExceptionReportingConfig.BuildConfiguration());

            // Reporting is registered before any other service so a failure during boot can be
            // reported.
            if (exceptionReportingOptions is not null)
            {
                builder.RegisterModule(new ExceptionReportingModule(exceptionReportingOptions));
            }
            else
            {
                // Without settings a null reporter stands in, so IExceptionReportingService always
                // resolves.
                builder.RegisterInstance(new NullExceptionReportingService()).As<IExceptionReportingService>().SingleInstance();
            }

            // Application
            builder.RegisterType<LogService>().As<IImLog>().SingleInstance();
            // What the log's telemetry client needs, registered as the desktop program does.
            builder.RegisterType<Helium.App.Infrastructure.Telemetry.ApplicationInsightsClient>().As<IApplicationInsightsClient>().SingleInstance();
            builder.RegisterType<ImTelemetryClient>().As<IImTelemetryClient>().SingleInstance();
            builder.Register(_ => HeliumGlobal.Instance).As<IGeneralSettings>();
            builder.Register(_ => new ImLicenseManager.ImLicenseManager(Helium.App.Helpers.GeneralAppHelpers.ActiveProgramVersion)).As<IImLicenseManager>().SingleInstance();
            builder.Register(_ => Helium.App.Dal.Helpers.ConnectionDataManager.Instance.ConnectionData).As<Helium.Dal.Core.Abstractions.Interfaces.IConnectionData>();
            // What the file properties dialog's overview resolves for the play statistics, registered as the desktop does.
            builder.RegisterType<Helium.Api.Dal.Core.ApiConnectionProps>().As<IConnectionProps>().SingleInstance();
            builder.RegisterType<Helium.Core.Utils.FromGenerator>().As<Helium.Core.Utils.IFromGenerator>().SingleInstance();
            // Resolved per request through a lambda, so the current HeliumGlobal.Instance is
            // returned each time.
            builder.Register(_ => HeliumGlobal.Instance).As<IApplicationPaths>();
            builder.RegisterType<ZalreLia.Helpers.SupportedFileExtensions>().As<ZalreLia.Abstractions.Interfaces.ISupportedFileExtensions>().SingleInstance();
            builder.RegisterType<TagLogServiceProxy>().As<ZalreLia.Abstractions.Interfaces.IImTagLogger>().SingleInstance();
            builder.RegisterType<ZalreLia.Factories.IMAudioFileFactory>().As<ZalreLia.Abstractions.Factories.IIMAudioFileFactory>();
            builder.RegisterType<EncoderSettings>().As<IEncoderSettings>().SingleInstance();
            // A single capitaliser is shared, so word-list changes apply everywhere it is used.
            builder.RegisterType<WordCapitalizer>().As<IWordReplacerCapitalizer>().SingleInstance();
            // Not registered as single instance, so each resolution gets a new converter item.
            builder.RegisterType<ConvertItem>().As<IConvertItem>();
            builder.RegisterType<ConvertFile>().As<IConvertFile>();
            // ConvertFile is also registered as itself so it can be resolved by concrete type as
            // well as through IConvertFile.
            builder.RegisterType<ConvertFile>();
            builder.RegisterType<SplitCueItem>();

            // BASS/audio
            builder.RegisterType<SplitterPlayer>().As<IBassPlayer>().SingleInstance();

            // Allow the entry point to layer on additional registrations
            customize?.Invoke(builder);

            // Build the container and set it as the default container for the application
            var container = builder.Build();
            // The container is set only after all registrations; nothing resolves through
            // ServiceLocator before this.
            ServiceLocator.SetContainer(container);
        }
    }
}
