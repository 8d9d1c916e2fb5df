namespace Helium.App.Infrastructure.Bootstrapper
{
    using System;
    using Autofac;
    using Helium.Abstractions.Interfaces;
    using Helium.Abstractions.Interfaces.Helpers;
    using Helium.App.Classes;
    using Helium.App.Helpers;
    using Helium.App.Helpers.View;
    using Helium.App.Infrastructure.ExceptionReporting;
    using Helium.App.Infrastructure.Startup;
    using Helium.App.Infrastructure.Telemetry;
    using Helium.App.Models;
    using Helium.App.Models.Helpers;
    using Helium.App.Models.Interfaces;
    using Helium.App.Dal.Helpers;
    using Helium.App.Models.Types;
    using Helium.App.ViewModels;
    using Helium.Core.Utils;
    using Helium.Dal.Core.Helpers;
    using Helium.ErrorReporting;
    using Helium.ErrorReporting.Autofac;
    using ZalreLia.Helpers;

    /// <summary>
    /// Wires up the Autofac container for the desktop program (Helium.App), as the Splitter's AppBootstrapper does
    /// for the Splitter, and maps each view model to its window.
    /// </summary>
    public static class AppBootstrapper
    {
        public static void ConfigureApplication()
        {
            // Logging and exception reporting are registered first, so that a crashing service can be logged.
            var builder = new ContainerBuilder();

            var exceptionReportingOptions = ExceptionReportingConfig.BuildExceptionReportingOptions(
                ExceptionReportingConfig.BuildConfiguration());
            if (exceptionReportingOptions is not null)
            {
                builder.RegisterModule(new ExceptionReportingModule(exceptionReportingOptions));
            }
            else
            {
                builder.RegisterInstance(new NullExceptionReportingService()).As<IExceptionReportingService>().SingleInstance();
            }

            builder.RegisterType<LogService>().As<IImLog>().SingleInstance();
            builder.RegisterType<ApplicationInsightsClient>().As<IApplicationInsightsClient>().SingleInstance();
            builder.RegisterType<ImTelemetryClient>().As<IImTelemetryClient>().SingleInstance();
            builder.RegisterType<EventAggregator>().As<IEventAggregator>().SingleInstance();

            // Settings and licence. The licence manager is the maker's library; its stand-in refuses every licence.
            builder.Register(_ => HeliumGlobal.Instance).AsImplementedInterfaces();
            builder.Register(_ => new ImLicenseManager.ImLicenseManager(GeneralAppHelpers.ActiveProgramVersion)).As<IImLicenseManager>().SingleInstance();
            // The word replacer and capitalizer (014) over the desktop's settings: the replacements in wordreplacer.json,
            // the delimiters and the custom capitalization list in HeliumGlobal (saved by the options window).
            builder.RegisterType<WordReplacerCapitalizerSettings>().As<Helium.Abstractions.Interfaces.WordReplacerCapitalizer.IWordReplacerCapitalizerSettings>().SingleInstance();
            builder.RegisterType<global::WordReplacerCapitalizer.Helpers.RegExReplacePatternBuilder>().As<Helium.Abstractions.Interfaces.WordReplacerCapitalizer.IRegExReplacePatternBuilder>();
            builder.RegisterType<global::WordReplacerCapitalizer.WordReplacer>().As<Helium.Abstractions.Interfaces.WordReplacerCapitalizer.IWordReplacer>();
            builder.RegisterType<global::WordReplacerCapitalizer.Capitalizer>().As<Helium.Abstractions.Interfaces.WordReplacerCapitalizer.ICapitalizer>();
            builder.RegisterType<global::WordReplacerCapitalizer.CustomCapitalization>().As<Helium.Abstractions.Interfaces.WordReplacerCapitalizer.ICustomCapitalization>();
            builder.RegisterType<global::WordReplacerCapitalizer.WordReplacerCapitalizer>().As<Helium.Abstractions.Interfaces.WordReplacerCapitalizer.IWordReplacerCapitalizer>();
            // Filename to tag's settings, in the program's file (TalrofenHelpers.FilenameToTagSettingsFile).
            builder.RegisterType<ApplicationFilesProvider>().As<Helium.Abstractions.Interfaces.IApplicationFilesProvider>();
            builder.RegisterType<Helium.FilenameToTag.FilenameToTagSettingsService>().As<Helium.FilenameToTag.IFilenameToTagSettingsService>().SingleInstance();

            // The library database: one connection data for the whole program, read from the settings file.
            builder.Register(_ => ConnectionDataManager.Instance.ConnectionData)
                .As<Helium.Dal.Core.Abstractions.Interfaces.IConnectionData>().As<Helium.Abstractions.Interfaces.IConnectionData>();
            builder.RegisterType<Helium.Api.Dal.Core.ApiConnectionProps>().As<IConnectionProps>().SingleInstance();
            builder.RegisterType<DatabaseHelpers>().As<Helium.Dal.Core.Abstractions.Interfaces.IDatabaseHelpers>();
            builder.RegisterType<CreateDatabaseHelper>().As<Helium.Dal.Core.Abstractions.Interfaces.ICreateDatabaseHelper>();
            builder.RegisterType<FromGenerator>().As<IFromGenerator>().SingleInstance();
            builder.RegisterType<Helium.Business.DatabaseBusiness>().As<Helium.Business.Interfaces.IDatabaseBusiness>().AsSelf();
            builder.RegisterType<Helium.Business.CreateDatabaseBusiness>().As<Helium.Business.Interfaces.ICreateDatabaseBusiness>();
            builder.RegisterType<RecentDatabase>().As<IRecentDatabase>().SingleInstance();
            builder.RegisterType<ImageResizer>().As<IImageResizer>().SingleInstance();
            builder.RegisterType<PictureCache>().As<IPictureCache>().SingleInstance();
            builder.RegisterType<SupportedFileExtensions>().As<ZalreLia.Abstractions.Interfaces.ISupportedFileExtensions>().SingleInstance();
            builder.RegisterType<VorbisFrameManager>().As<IVorbisFrameManager>().SingleInstance();
            builder.RegisterType<Helium.App.Types.EncoderSettings>().As<IEncoderSettings>().SingleInstance();

            // Start-up: AppStartup and its steps (each step is created when AppStartup reaches it).
            builder.RegisterType<AppStartup>();
            builder.RegisterType<SingleInstanceApp>().As<ISingleInstanceApp>().SingleInstance();
            builder.RegisterType<GlobalState>().As<IGlobalState>().SingleInstance();
            builder.RegisterType<AssemblyResolver>().As<IAssemblyResolver>();
            builder.RegisterType<RequiredFiles>().As<IRequiredFiles>();
            builder.RegisterType<License>().As<ILicense>();
            builder.RegisterType<EnsureEnsureDatabase>().As<IEnsureDatabase>();
            // ValidateDatabase loads the settings through the desktop's own connection data (028), which reads db.json and
            // sets the active database type; the program's connection data above (022's, which cannot load) was filled from
            // the same db.json by EnsureDatabase.
            builder.RegisterType<ValidateDatabase>().As<IValidateDatabase>()
                .WithParameter(TypedParameter.From<Helium.Dal.Core.Abstractions.Interfaces.IConnectionData>(new Helium.App.Models.Types.ConnectionData()));
            builder.RegisterType<ImageCache>().As<IImageCache>();
            builder.RegisterType<Translation>().As<ITranslation>();
            builder.RegisterType<BetaExpiration>().As<IBetaExpiration>();
            builder.RegisterType<FileArguments>().As<IFileArguments>();
            builder.RegisterType<Helium.App.Infrastructure.Startup.Telemetry>().As<ITelemetry>();
            builder.RegisterType<UpdateCheckListener>().As<IUpdateCheckListener>().SingleInstance();

            // Playback: the player (IBassPlayer) and its handlers. A finished play goes from the play ticker to
            // history and to the scrobble handlers (Last.fm and ListenBrainz, one composite).
            builder.RegisterType<Helium.App.Classes.BassHelpers.BassAudioPlayer>().As<Helium.App.Classes.BassHelpers.IBassPlayer>()
                .As<Helium.App.Models.Interfaces.ICurrentlyPlayingFile>().SingleInstance();
            builder.RegisterType<Helium.App.Classes.BassHelpers.BassSolePlayerHandler>().As<Helium.App.Classes.BassHelpers.IBassSolePlayerHandler>().SingleInstance();
            builder.RegisterType<Helium.App.Classes.BassSmartPlayHandler>().As<Helium.App.Classes.IBassSmartPlayHandler>().SingleInstance();
            builder.RegisterType<Helium.App.Classes.BassPlayTickerHandler>().As<Helium.App.Classes.IBassPlayTickerHandler>().SingleInstance();
            builder.RegisterType<Helium.App.Classes.BassHistoryHandler>().As<Helium.App.Classes.IBassHistoryHandler>().SingleInstance();
            builder.RegisterType<Helium.App.Classes.BassLastFmHandler>().SingleInstance();
            builder.RegisterType<Helium.App.Classes.BassListenBrainzHandler>().SingleInstance();
            builder.Register(c => new Helium.App.Classes.BassCompositeScrobbleHandler(c.Resolve<Helium.App.Classes.BassLastFmHandler>(),
                c.Resolve<Helium.App.Classes.BassListenBrainzHandler>())).As<Helium.App.Classes.IScrobbleHandler>().SingleInstance();
            builder.RegisterType<Helium.App.Dal.Caches.HeliumAlbumCache>().As<Helium.App.Dal.Interfaces.IHeliumAlbumCache>().SingleInstance();
            builder.RegisterType<Helium.App.Dal.Caches.HeliumTracksCache>().As<Helium.App.Dal.Interfaces.IHeliumTracksCache>().SingleInstance();
            builder.RegisterType<Helium.App.Dal.Caches.HeliumArtistCache>().As<Helium.App.Dal.Interfaces.IHeliumArtistCache>().SingleInstance();
            builder.RegisterType<Helium.App.Dal.Caches.HeliumLabelCache>().As<Helium.App.Dal.Interfaces.IHeliumLabelCache>().SingleInstance();
            // The scrobble services' settings (tblServices rows of the active user).
            builder.Register(c => new Helium.Dal.Core.Connection(c.Resolve<Helium.Dal.Core.Abstractions.Interfaces.IConnectionData>(),
                c.Resolve<IConnectionProps>(), c.Resolve<IImLog>(), true)).As<Helium.Dal.Core.Abstractions.Interfaces.IConnection>();
            builder.Register(_ => new Helium.App.Models.Classes.CurrentUser { UserId = HeliumGlobal.Instance.ActiveUserId }).As<ICurrentUser>();
            builder.RegisterType<Helium.Dal.Core.Repositories.ServiceSettingsRepository>().As<IServiceSettings>().SingleInstance();
            builder.RegisterType<Helium.App.Classes.BassStreamManager>().As<Helium.App.Classes.IBassStreamManager>().SingleInstance();
            builder.RegisterType<Helium.App.Classes.BassMixerHandler>().As<Helium.App.Classes.IBassMixerHandler>().SingleInstance();
            builder.RegisterType<Helium.App.Classes.BassCrossfadeHandler>().As<Helium.App.Classes.IBassCrossfadeHandler>().SingleInstance();
            builder.RegisterType<Helium.App.Classes.BassHelpers.BassEqualizerHandler>().As<Helium.App.Classes.BassHelpers.IBassEqualizerHandler>().SingleInstance();
            builder.RegisterType<Helium.App.Classes.BassPlaybackSuspendHandler>().As<Helium.App.Classes.IBassPlaybackSuspendHandler>().SingleInstance();
            builder.RegisterType<Helium.App.Classes.BassSubtrackHandler>().As<Helium.App.Classes.IBassSubtrackHandler>().SingleInstance();
            builder.RegisterType<Helium.App.Classes.BassNetworkEncodeHandler>().As<Helium.App.Classes.IBassNetworkEncodeHandler>().SingleInstance();
            // Cast to a UPnP renderer: the coordinator serves the player's track from 008's local media server and
            // drives the renderer's transport; the locator finds renderers for the Cast-to menu.
            builder.RegisterType<Helium.App.Classes.Upnp.CastToCoordinator>().As<Helium.Abstractions.Interfaces.Upnp.ICastToCoordinator>().SingleInstance();
            builder.RegisterType<Helium.Upnp.Server.LocalMediaServer>().As<Helium.Abstractions.Interfaces.Upnp.ILocalMediaServer>().SingleInstance();
            builder.RegisterType<Helium.Upnp.Transport.UpnpTransportController>().As<Helium.Abstractions.Interfaces.Upnp.IUpnpTransportController>().SingleInstance();
            builder.RegisterType<Helium.Upnp.Discovery.UpnpDeviceLocator>().As<Helium.Abstractions.Interfaces.Upnp.IUpnpDeviceLocator>().SingleInstance();
            // External applications and MTP devices.
            builder.RegisterType<Helium.App.Classes.ExternalApplicationsService>().As<Helium.App.Classes.IExternalApplicationsService>().SingleInstance();
            builder.RegisterType<Helium.App.Features.DatabaseManagement.LibraryManagementVm>();
            builder.RegisterType<Helium.App.Features.DatabaseManagement.LibraryManagement>();
            // part toolbar: the toolbar's buttons (toolbar.json), the options window (MainVm.SettingsCommand).
            builder.RegisterType<Helium.App.Classes.ToolbarManager>().As<Helium.App.Classes.IToolbarManager>().SingleInstance();
            builder.RegisterType<Helium.App.Features.Options.OptionsWindowViewModel>();
            builder.RegisterType<Helium.App.Features.Options.OptionsWindow>();
            builder.RegisterType<Helium.App.Classes.MtpManager>().As<Helium.App.Classes.IMtpManager>().SingleInstance();
            // Audio analysis: BPM, key and temperature for 020's AudioAnalysisBusiness; the model files are
            // looked for beside the library database.
            builder.RegisterType<Helium.App.Helpers.AudioAnalysisServiceRunner>().As<Helium.App.Models.Interfaces.IAudioAnalysisRunner>();
            builder.RegisterType<Helium.App.Features.MusicKeyEngine>().As<Helium.App.Features.IMusicKeyEngine>().SingleInstance();
            Helium.App.Helpers.AudioAnalysisModelLoaderBootstrap.Initialize();
            // Download plug-ins: the loader reads the plug-ins folder, the engine lists and asks them.
            builder.RegisterType<Helium.App.PluginEngines.DownloadPlugins.HeliumDownloadPluginLoader>().As<Helium.App.PluginEngines.DownloadPlugins.Interfaces.IHeliumDownloadPluginLoader>();
            builder.RegisterType<Helium.App.PluginEngines.DownloadPlugins.HeliumDownloadPluginEngine>().As<Helium.App.PluginEngines.DownloadPlugins.Interfaces.IHeliumDownloadPluginEngine>().SingleInstance();
            // ...in the user's order, with the choices of the options' plug-ins page (downloadplugins.json).
            builder.RegisterType<Helium.App.PluginEngines.DownloadPlugins.PrioritizedPluginsLoader>().As<Helium.App.PluginEngines.DownloadPlugins.Interfaces.IPrioritizedPluginsLoader>();
            // The host's helper the plug-ins hand their album data to (remix split), and 009's engine that the older
            // plug-ins page and the text windows' downloads list the plug-ins with (same folder).
            builder.RegisterType<Helium.App.DataSources.HeliumDownloadPluginHelper>().As<BrateRix.Abstractions.Interfaces.IPluginHelpers>();
            builder.RegisterType<BrateRix.PluginEngine>().As<BrateRix.Abstractions.Interfaces.IPluginEngine>().SingleInstance();

            // Library data and business: the 020 businesses that ServiceLocator and Resolve<T> ask for, with the
            // 049 (Helium.App.Dal, Helium.Dal) and 019 (Helium.Dal.Core) repositories and the caches their constructors name.
            // LogService is registered above as IImLog; the older ILog resolves to that same instance.
            builder.Register(c => (Helium.Abstractions.Interfaces.ILog)c.Resolve<IImLog>()).As<Helium.Abstractions.Interfaces.ILog>();
            builder.RegisterType<Helium.App.Dal.Caches.AlbumCollectionCache>().As<Helium.App.Dal.Interfaces.IAlbumCollectionCache>().SingleInstance();
            builder.RegisterType<Helium.App.Dal.Caches.AlbumCollectionMapCache>().As<Helium.App.Dal.Interfaces.IAlbumCollectionMapCache>().SingleInstance();
            builder.RegisterType<Helium.App.Dal.Caches.HeliumAlbumReviewCache>().As<Helium.App.Dal.Interfaces.IHeliumAlbumReviewCache>().SingleInstance();
            builder.RegisterType<Helium.App.Dal.Caches.HeliumAlbumArtistMapperCache>().As<Helium.App.Dal.Interfaces.IHeliumAlbumArtistMapperCache>().SingleInstance();
            builder.RegisterType<Helium.App.Dal.Caches.CollectionVolumeCache>().As<Helium.App.Dal.Interfaces.ICollectionVolumeCache>().SingleInstance();
            builder.RegisterType<Helium.App.Dal.Caches.VolumeDetailCache>().As<Helium.App.Dal.Interfaces.IVolumeDetailCache>().SingleInstance();
            builder.RegisterType<Helium.App.Dal.Caches.HeliumGenreCache>().As<Helium.App.Dal.Interfaces.IHeliumGenreCache>().SingleInstance();
            builder.RegisterType<Helium.App.Dal.Caches.HeliumGenreStyleCache>().As<Helium.App.Dal.Interfaces.IHeliumGenreStyleCache>().SingleInstance();
            builder.RegisterType<DatabaseHelpers>().As<Helium.Abstractions.Interfaces.Dal.IDatabaseHelpers>();
            builder.Register(_ => HeliumGlobal.Instance.UserManager).As<ZalreLia.Abstractions.Interfaces.IUserManager>();
            // The log-in and the user manager check and store passwords through it (unsalted MD5 hex, as stored in tblUser).
            builder.RegisterType<Helium.Dal.Core.Helpers.PasswordProvider>().As<IPasswordProvider>().SingleInstance();
            builder.RegisterType<TagLogServiceProxy>().As<ZalreLia.Abstractions.Interfaces.IImTagLogger>();
            builder.RegisterType<ZalreLia.Factories.IMAudioFileFactory>().As<ZalreLia.Abstractions.Factories.IIMAudioFileFactory>();
            builder.RegisterType<Helium.Dal.Core.Helpers.PictureCacheHelper>().As<Helium.Abstractions.Interfaces.IPictureCacheHelper>();
            // One for the program: the add, rescan and tag-save repositories queue new artists in it for the artist updater.
            builder.RegisterType<Helium.Dal.Core.Helpers.ArtistDatabaseHelpers>().As<Helium.Dal.Core.Abstractions.Interfaces.IArtistDatabaseHelpers>()
                .As<Helium.Abstractions.Interfaces.Dal.IArtistDatabaseHelpers>().SingleInstance();
            builder.RegisterType<Helium.Dal.Core.Repositories.Base.RepositoryBaseNew>().As<Helium.Abstractions.Interfaces.Dal.IRepositoryBase>();
            builder.RegisterType<Helium.Dal.Core.Helpers.AlbumHandlingHelpers>().As<Helium.Abstractions.Interfaces.IAlbumHandlingHelpers>();
            // PictureManager names pictures through 018's TagToString, with its template parsers.
            builder.RegisterType<Helium.TagToString.TemplateStringParsers.NeonTrackTemplateStringParser>().AsImplementedInterfaces();
            builder.RegisterType<Helium.TagToString.TemplateStringParsers.NeonAlbumTemplateStringParser>().AsImplementedInterfaces();
            builder.RegisterType<Helium.TagToString.TemplateStringParsers.NeonArtistTemplateStringParser>().AsImplementedInterfaces();
            builder.RegisterType<Helium.TagToString.TemplateStringParsers.IMAudioFileTemplateStringParser>().AsImplementedInterfaces();
            builder.RegisterType<Helium.TagToString.AudioFileTemplateParser>().AsImplementedInterfaces();
            builder.RegisterType<Helium.App.Classes.AlbumCollectionsHelper>().AsImplementedInterfaces();
            builder.RegisterType<Helium.Abstractions.Interfaces.UserVariables>().As<Helium.Abstractions.Interfaces.IUserVariables>().SingleInstance();
            builder.RegisterType<Helium.TagToString.TagToString>().As<Helium.Abstractions.Interfaces.TagToFilename.ITagToString>();
            // Extract artists (track lists, tag editor, edit multiple artists) by the rules HeliumGlobal keeps.
            builder.RegisterType<Helium.Core.Utils.ExtractArtistListHandler>().As<Helium.Abstractions.Interfaces.Helpers.IExtractArtistListHandler>();
            builder.RegisterType<Helium.Core.Utils.ExtractArtistsHelperNew>().As<Helium.Abstractions.Interfaces.Helpers.IExtractArtistHelper>();
            builder.RegisterType<Helium.Dal.Core.Helpers.PictureManager>().As<Helium.Abstractions.Interfaces.IPictureManager>();
            builder.RegisterType<Helium.Dal.Core.Helpers.QueryEngine>().As<Helium.Abstractions.Interfaces.IQueryEngine>();
            builder.RegisterType<Helium.Dal.Core.Repositories.UpdateDetailRepository>().As<Helium.Dal.Core.Abstractions.Interfaces.IUpdateDetailRepository>()
                .As<Helium.Abstractions.Interfaces.Dal.IUpdateDetailRepository>();
            builder.RegisterType<Helium.Dal.Core.Repositories.AlbumSummaryUpdaterRepository>().As<Helium.Dal.Core.Abstractions.Interfaces.IAlbumSummaryUpdaterRepository>()
                .As<Helium.Abstractions.Interfaces.Dal.IAlbumSummaryUpdaterRepository>();
            builder.RegisterType<Helium.Dal.Core.Repositories.ArtistUpdaterRepository>().As<Helium.Dal.Core.Abstractions.Interfaces.IArtistUpdaterRepository>()
                .As<Helium.Abstractions.Interfaces.Dal.IArtistUpdaterRepository>();
            builder.RegisterType<Helium.Dal.Core.Repositories.UpdateDatabaseRepository>().As<Helium.Dal.Core.Abstractions.Interfaces.IUpdateDatabaseRepository>()
                .As<Helium.Dal.Core.Types.IGenericSubtrackDataSetter>().As<Helium.Abstractions.Interfaces.Dal.IUpdateDatabaseRepository>();
            builder.RegisterType<Helium.Dal.Core.Repositories.GenreRepository>().As<Helium.Dal.Core.Abstractions.Interfaces.IGenreRepository>()
                .As<Helium.Abstractions.Interfaces.Dal.IGenreRepository>();
            builder.RegisterType<Helium.Dal.Core.Repositories.LabelRepository>().As<Helium.Dal.Core.Abstractions.Interfaces.ILabelRepository>()
                .As<Helium.Abstractions.Interfaces.Dal.ILabelRepository>();
            builder.RegisterType<Helium.Dal.Core.Repositories.SimilarTracksRepository>().As<Helium.Abstractions.Interfaces.ISimilarTracks>();
            builder.RegisterType<Helium.Dal.Core.Repositories.SimilarAlbumsRepository>().As<Helium.Abstractions.Interfaces.ISimilarAlbums>();
            builder.RegisterType<Helium.Dal.Core.Repositories.SmartPlaylistsRepository>().As<Helium.Abstractions.Interfaces.ISmartPlaylist>();
            builder.RegisterType<Helium.Dal.Core.Repositories.AutoEnqueue.AutoEnqueueRepository>().As<Helium.Abstractions.Interfaces.IAutoEnqueue>();
            builder.RegisterType<Helium.Dal.Core.Repositories.AddToDatabaseRepository>().As<Helium.Dal.Core.Abstractions.Interfaces.IAddToDb>();
            builder.RegisterType<Helium.Dal.Repositories.TrackViewRepository>().As<Helium.Dal.Interfaces.ITrackViewDal>().As<Helium.App.Dal.Interfaces.ITrackViewDal>();
            builder.RegisterType<Helium.App.Dal.Repositories.GenreViewRepository>().As<Helium.App.Dal.Interfaces.IGenreViewDal>();
            builder.RegisterType<Helium.App.Dal.Repositories.StatisticsRepository>().As<Helium.App.Dal.Interfaces.IStatisticsDal>();
            builder.RegisterType<Helium.App.Dal.Repositories.PlayQueueRepository>().As<Helium.App.Dal.Interfaces.IPlayQueueDal>();
            builder.RegisterType<Helium.App.Dal.Repositories.AlbumViewRepository>().As<Helium.App.Dal.Interfaces.IAlbumViewDal>();
            builder.RegisterType<Helium.App.Dal.Repositories.AlbumRepository>().As<Helium.App.Dal.Interfaces.IAlbumRepository>();
            builder.RegisterType<Helium.App.Dal.Repositories.ArtistViewRepository>().As<Helium.App.Dal.Interfaces.IArtistViewDal>();
            builder.RegisterType<Helium.App.Dal.Repositories.ArtistRepository>().As<Helium.App.Dal.Interfaces.IArtistRepository>();
            builder.RegisterType<Helium.App.Dal.Repositories.OptimizeDatabaseRepository>().As<Helium.App.Dal.Interfaces.IOptimizeDatabaseRepository>();
            builder.RegisterType<Helium.App.Dal.Repositories.ImportDatabaseRepository>().As<Helium.App.Dal.Interfaces.IImportDatabaseRepository>();
            builder.RegisterType<Helium.Business.ImportDatabaseBusiness>().AsSelf().As<Helium.Business.Interfaces.IImportDatabaseBusiness>();
            builder.RegisterType<Helium.App.Dal.Repositories.LabelViewRepository>().As<Helium.App.Dal.Interfaces.ILabelViewDal>();
            builder.RegisterType<Helium.App.Dal.Repositories.YearViewRepository>().As<Helium.App.Dal.Interfaces.IYearViewDal>();
            builder.RegisterType<Helium.App.Classes.AutoEnqueueSettings>().As<Helium.Abstractions.Interfaces.IAutoEnqueueSettings>().SingleInstance();
            // The pending tag-write jobs, with the player telling which file is playing.
            builder.RegisterType<Helium.App.Helpers.StatusUpdater>().As<Helium.App.Models.Interfaces.IStatusUpdater>();
            builder.RegisterType<Helium.App.Models.Classes.BasePendingJobQueue>().As<Helium.App.Models.Interfaces.IPendingJobQueue>().SingleInstance();
            // The tag editors load a file's tags through it, with the pending jobs' newer values.
            builder.RegisterType<Helium.App.Classes.ShowErrorWindow>().As<Helium.App.Models.Interfaces.IShowErrorWindow>();
            builder.RegisterType<Helium.App.Models.Classes.LoadAudioFileHandler>().As<Helium.App.Models.Interfaces.ILoadAudioFileHandler>();
            builder.RegisterType<Helium.Business.TrackViewBusiness>().As<Helium.Business.Interfaces.ITrackViewBusiness>();
            builder.RegisterType<Helium.Business.GenreViewBusiness>().As<Helium.Business.Interfaces.IGenreViewBusiness>();
            builder.RegisterType<Helium.Business.StatisticsBusiness>().As<Helium.Business.Interfaces.IStatisticsBusiness>();
            builder.RegisterType<Helium.Business.PlayQueueBusiness>().As<Helium.Business.Interfaces.IPlayQueueBusiness>();
            builder.RegisterType<Helium.Business.AlbumViewBusiness>().As<Helium.Business.Interfaces.IAlbumViewBusiness>();
            builder.RegisterType<Helium.Business.ArtistViewBusiness>().As<Helium.Business.Interfaces.IArtistViewBusiness>();
            builder.RegisterType<Helium.Business.LabelViewBusiness>().As<Helium.Business.Interfaces.ILabelViewBusiness>();
            builder.RegisterType<Helium.Business.YearViewBusiness>().As<Helium.Business.Interfaces.IYearViewBusiness>();
            builder.RegisterType<Helium.Business.AddToDatabaseBusiness>().As<Helium.Business.Interfaces.IAddToDbBusiness>();
            builder.RegisterType<Helium.Business.GeneralBusiness>();
            builder.RegisterType<Helium.Business.OptimizeDatabaseBusiness>().As<Helium.Business.Interfaces.IOptimizeDatabaseBusiness>();
            builder.RegisterType<Helium.Business.AudioAnalysisBusiness>().As<Helium.Business.Interfaces.IAudioAnalysisBusiness>();
            // Navigation history (the main window's back/forward) and the service that shows the pages through it.
            builder.RegisterType<Helium.App.Services.NavigationHelper>().As<Helium.Abstractions.Interfaces.INavigationHelper>();
            builder.RegisterType<Helium.Abstractions.Classes.NavigationStack>().As<Helium.Abstractions.Interfaces.INavigationStack>().SingleInstance();
            builder.RegisterType<Helium.App.Services.NavigationService>().As<Helium.App.Infrastructure.Interfaces.INavigationService>().SingleInstance();
            // The country insight pages' view models, which the navigation service resolves when it shows them.
            builder.RegisterType<Helium.App.ViewModels.CountryInsightsVm>();
            builder.RegisterType<Helium.App.ViewModels.CountryInsightVm>();
            // The main window's menus and services: tag-downloader scripts, general plug-ins (from the plug-ins folder),
            // the MCP server and the remote API.
            builder.RegisterType<SimpleSearchService>().As<ISimpleSearchService>().SingleInstance();
            builder.Register(_ => Helium.App.Infrastructure.CommonSettings.Load()).As<Helium.App.Infrastructure.Interfaces.ICommonSettings>().SingleInstance();
            builder.RegisterType<Helium.App.Features.TagDownloader.TagDownloaderEngine>().As<Helium.App.Features.TagDownloader.ITagDownloaderEngine>();
            builder.RegisterType<GeneralPluginSettings>().As<Helium.App.PluginEngines.GeneralPlugins.Interfaces.IImGeneralPluginSettings>()
                .As<BrateRix.Abstractions.Interfaces.IPluginEngineSettings>();
            builder.RegisterType<ImGeneralPluginEngine.ImGeneralPluginEngine>().As<Helium.App.PluginEngines.GeneralPlugins.Interfaces.IImGeneralPluginEngine>().SingleInstance();
            builder.RegisterType<Helium.App.Features.McpServer.McpServerHost>().As<Helium.Business.Interfaces.IMcpServerHost>().SingleInstance();
            builder.RegisterType<Helium.App.Features.RemoteApi.RemoteApi>().As<Helium.Business.Interfaces.IRemoteApi>().SingleInstance();

            // Views: the factory creates each window for its view model.
            var viewFactory = new ViewFactory();
            builder.RegisterInstance(viewFactory).As<IViewFactory>();
            builder.RegisterType<MainVm>().SingleInstance();
            // The windows the main window's commands open through the view factory, and what they need.
            builder.RegisterType<Helium.App.Features.Options.OptionsWindowViewModel>();
            builder.RegisterType<Helium.App.Features.TagToFilename.TagToFilenameTemplateListViewModel>();
            builder.RegisterType<Helium.App.Features.Options.OptionsWindow>();
            builder.RegisterType<Helium.App.Features.ReRipper.ReRipperWindow>();
            builder.RegisterType<Helium.App.Features.TagToFilename.TagToFilenameTemplateListWindow>();
            builder.RegisterType<Helium.App.Features.ReRipper.ReRipperViewModel>();
            builder.RegisterType<Helium.App.Features.ReRipper.ReRipperAlbumFinder>().As<Helium.App.Features.ReRipper.IReRipperAlbumFinder>();
            builder.RegisterType<Helium.App.Features.ReRipper.ReRipperCdDevice>().As<Helium.App.Features.ReRipper.IReRipperCdDevice>();
            builder.RegisterType<Helium.App.Features.ReRipper.ReRipperDownloader>().As<Helium.App.Features.ReRipper.IReRipperDownloader>();
            // The converter is resolved by its own type too (split, convert and device sync), and each split part is
            // a new SplitCueItem.
            builder.RegisterType<Helium.Core.Utils.Win.Convert.ConvertFile>().AsSelf().AsImplementedInterfaces();
            builder.RegisterType<Helium.Core.Utils.Win.Convert.SplitCueItem>();
            builder.RegisterType<Helium.Core.Utils.Win.Convert.ConvertItem>();
            builder.RegisterType<Helium.Business.RenameFilesBusiness>().As<Helium.Business.Interfaces.IRenameFilesBusiness>();
            builder.RegisterType<Helium.Dal.Core.Repositories.RenameFilesRepository>().AsImplementedInterfaces();
            builder.RegisterType<MainWindow>();
            builder.RegisterType<Helium.App.Features.DatabaseManagement.OptimizeDatabase.OptimizeDatabaseVm>();
            builder.RegisterType<Helium.App.Features.DatabaseManagement.OptimizeDatabase.OptimizeDatabaseDialog>();
            // Migrate from Helium 17 (MainVm): the import of a library into the current one and its progress window.
            builder.RegisterType<Helium.App.Features.DatabaseManagement.ImportDbProgressViewModel>();
            builder.RegisterType<Helium.App.Features.DatabaseManagement.ImportDbProgressWindow>();
            // Rename files from tags (MainVm): the saved templates and the rename with its library update.
            builder.RegisterType<Helium.App.Features.TagToFilename.Settings.TagToFilenameSettingsProvider>().As<Helium.App.Features.TagToFilename.Interfaces.ITagToFilenameSettingsProvider>();
            builder.RegisterType<Helium.App.Features.TagToFilename.TagToFilenameUnitOfWork>();

            // part ucb: the waveform of the playing track (WaveFormUserControl, WaveFormHelper).
            builder.RegisterType<Helium.App.Classes.BassHelpers.BassWaveformHelper>().As<Helium.App.Classes.BassHelpers.IBassWaveformHelper>().SingleInstance();

            // part ucviews: the duplicate finder (tracks, albums, artists) over the library databases.
            builder.RegisterType<Helium.App.Dal.Repositories.DuplicateFinderDal>().As<Helium.App.Dal.Interfaces.IDuplicateFinderDal>();
            builder.RegisterType<Helium.Business.DuplicateFinderBusiness>().As<Helium.Business.Interfaces.IDuplicateFinderBusiness>();
            // part dialogs: the newer playlist repository, over which the playlist business (registered below) adds
            // tracks for the playlist pickers (SelectPlaylistWindow, HarmonicMixSettingsDialog).
            builder.RegisterType<Helium.App.Dal.Repositories.PlaylistRepository>().As<Helium.App.Dal.Interfaces.IPlaylistDal>();
            // part tools: the update-library, playlist and external-application services the tool windows use.
            builder.RegisterType<Helium.Dal.Core.Repositories.UpdateLibraryRepository>().As<Helium.Abstractions.Interfaces.Dal.IUpdateLibrary>();
            builder.RegisterType<Helium.Business.UpdateLibraryBusiness>().As<Helium.Business.Interfaces.IUpdateLibraryBusiness>();
            builder.RegisterType<Helium.Dal.Repositories.PlaylistRepository>().As<Helium.Dal.Interfaces.IPlaylistDal>();
            builder.RegisterType<Helium.Business.PlaylistBusiness>().As<Helium.Business.Interfaces.IPlaylistBusiness>();
            builder.RegisterType<Helium.App.Classes.ExternalApplicationsService>().As<Helium.App.Classes.IExternalApplicationsService>().SingleInstance();
            // part tools: the Cast to devices (MainVm.CastTo), one for the menu and the options page.
            builder.RegisterType<Helium.App.ViewModels.CastToViewModel>().SingleInstance();
            // part vm: the lyrics of the playing track (lyrics pane, right sidebar, main window).
            builder.RegisterType<Helium.App.ViewModels.CurrentLyricsViewModel>().As<Helium.App.ViewModels.ICurrentLyricsViewModel>().SingleInstance();

            // part classes: the user-script runner (C# through CS-Script, .js through JsEngine) of the script windows
            // and the action manager.
            builder.RegisterType<Helium.App.Classes.Scripting.RunScriptService>().As<Helium.App.Classes.Scripting.IRunScriptService>();

            // part features: the script log the downloader scripts write to (tag downloader, tag editor, picture/info
            // downloads).
            builder.RegisterType<Helium.App.Features.Scripting.ScriptLogViewModel>().As<Helium.App.Features.Scripting.IScriptLogViewModel>().SingleInstance();
            // The player commands the MCP server and the remote API carry out, and the playlists' changed flag the MCP
            // playlist tools set.
            builder.RegisterType<Helium.App.Services.RpcService>().As<Helium.App.Services.IRpcService>().SingleInstance();
            builder.RegisterType<Helium.App.Dal.Caches.HeliumPlaylistState>().As<Helium.App.Dal.Interfaces.IHeliumPlaylistState>().SingleInstance();
            // The AI assistant pane and the Options MCP/AI page: sessions over the MCP server, the local CLI run in
            // the program's AiAssistant folder, conversations kept beside it.
            builder.Register(c => new Helium.Business.AiChatService(c.Resolve<Helium.Business.Interfaces.IMcpServerHost>(),
                    new Helium.Ai.AiChatSessionFactory(), HeliumGlobal.Instance,
                    System.IO.Path.Combine(Helium.App.Models.Helpers.TalrofenHelpers.AppRootFolder, "AiAssistant"),
                    new Helium.Ai.AiConversationStore(System.IO.Path.Combine(Helium.App.Models.Helpers.TalrofenHelpers.AppRootFolder, "AiAssistant", "Conversations"))))
                .As<Helium.Business.Interfaces.IAiChatService>().SingleInstance();

            // script host: the host the script runner hands to scripts, over the library database view scripts use.
            builder.RegisterType<Helium.App.Classes.NeonScriptDatabase>().As<NeonScripting.INeonScriptDatabase>();
            // The main window's selection (tracks, albums, artists) that scripts and general plug-ins run on.
            builder.RegisterType<Helium.App.Classes.SelectedFilesLocator>().As<Helium.App.Infrastructure.Interfaces.ISelectedFilesLocator>();
            builder.RegisterType<Helium.App.Classes.NeonRemoteCalls>().As<NeonScripting.INeonRemoteCalls>();
            builder.RegisterType<Helium.App.Classes.NeonScriptHost>().As<NeonScripting.INeonScriptHost>();

            var container = builder.Build();
            ServiceLocator.SetContainer(container);

            viewFactory.Register<MainVm, MainWindow>();
            viewFactory.Register<Helium.App.Features.Options.OptionsWindowViewModel, Helium.App.Features.Options.OptionsWindow>();
            viewFactory.Register<Helium.App.Features.ReRipper.ReRipperViewModel, Helium.App.Features.ReRipper.ReRipperWindow>();
            viewFactory.Register<Helium.App.Features.TagToFilename.TagToFilenameTemplateListViewModel, Helium.App.Features.TagToFilename.TagToFilenameTemplateListWindow>();
            viewFactory.Register<Helium.App.Features.DatabaseManagement.OptimizeDatabase.OptimizeDatabaseVm, Helium.App.Features.DatabaseManagement.OptimizeDatabase.OptimizeDatabaseDialog>();
            viewFactory.Register<Helium.App.Features.DatabaseManagement.ImportDbProgressViewModel, Helium.App.Features.DatabaseManagement.ImportDbProgressWindow>();
            // part tools
            viewFactory.Register<Helium.App.Features.DatabaseManagement.LibraryManagementVm, Helium.App.Features.DatabaseManagement.LibraryManagement>();
            // part toolbar
            viewFactory.Register<Helium.App.Features.Options.OptionsWindowViewModel, Helium.App.Features.Options.OptionsWindow>();
        }

        /// <summary>The general plug-ins, and 009's engine's download plug-ins, are read from the program's plug-ins folder.</summary>
        private sealed class GeneralPluginSettings : Helium.App.PluginEngines.GeneralPlugins.Interfaces.IImGeneralPluginSettings,
            BrateRix.Abstractions.Interfaces.IPluginEngineSettings
        {
            public string PluginsPath => HeliumGlobal.Instance.PluginsPath;
        }
    }
}
