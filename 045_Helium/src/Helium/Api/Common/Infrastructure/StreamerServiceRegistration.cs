/*
 * Fills the dependency-injection container for the streamer host. It reads a config file path,
 * builds one StreamerConfiguration from it, and exposes that single object through three
 * interfaces. It then registers data access, services, caches and helpers, each with a chosen
 * lifetime, along with settings objects built by factories that read from other services.
 * HeliumServiceRegistration runs last and adds further registrations.
 */
using System.IO;

using Helium.Abstractions.Interfaces;
using Helium.Abstractions.Interfaces.Helpers;
using Helium.Api.Configuration;
using Helium.Api.Dal.Core;
using Helium.Api.Dal.Core.V4;
using Helium.Api.Dal.Core.V4.Base;
using Helium.Api.Logic.Cache;
using Helium.Api.Logic.V4.Cache;
using Helium.Api.Logic.V4.Services;
using Helium.Api.Logic.Image;
using Helium.Api.Logic.Services;
using Helium.Api.Models.Interfaces;
using Helium.Api.Models.Interfaces.Cache;
using Helium.Api.Models.Interfaces.Data;
using Helium.Api.Models.Interfaces.Services;
using Helium.Api.Models.Interfaces.StreamerConfiguration;
using Helium.Api.Models.V4.Settings;
using Helium.Api.Models.Types;
using Helium.Dal.Core.Abstractions.Interfaces;

using ImLicenseManager;

using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.DependencyInjection;

using Streamer.Models.Api;

namespace Helium.Api.Common.Infrastructure;

public class StreamerServiceRegistration
{
    /// <summary>
    /// Add services to the service collection.
    /// </summary>
    public static void RegisterServices(IServiceCollection services, IConfiguration configuration)
    {
        // The key must be set; the ! operator only silences the nullable warning and performs no
        // check.
        string configFilePath = configuration["streamer:configFilePath"]!;

        // Built once here, before the container exists, so the configuration file is read at
        // startup and not per request.
        var streamerConfiguration = new StreamerConfiguration(configFilePath);

        services.AddSingleton<IConnectionProps, StreamerConnectionProps>();

        // Each lambda returns the same captured instance, so despite the transient lifetime all
        // three interfaces resolve to one shared object. The full names are needed because both
        // namespaces imported above declare an IConnectionData.
        services.AddTransient(_ => streamerConfiguration as Helium.Dal.Core.Abstractions.Interfaces.IConnectionData);
        services.AddTransient(_ => streamerConfiguration as Helium.Abstractions.Interfaces.IConnectionData);
        services.AddTransient(_ => streamerConfiguration as IStreamerConfiguration);
        // The factory runs on the first resolution only, and that instance is then kept for the
        // life of the application.
        services.AddSingleton<IImLicenseManager>(s => new ImLicenseManager.ImLicenseManager(10));
        services.AddTransient<IStreamerVersionHelper, StreamerVersionHelper>();

        services.AddTransient<IHeliumUser, Helium.Api.Common.Models.HeliumUser>();
        // Scoped, so every component resolved within one request scope shares the same remote
        // user.
        services.AddScoped<IHeliumRemoteUser, Helium.Api.Common.Models.HeliumRemoteUser>();
        services.AddTransient<ICurrentUser, Helium.Api.Common.Models.HeliumCurrentUser>();
        // The exception filter reports through this; Remote.Api is given no reporting options.
        services.AddSingleton<Helium.ErrorReporting.IExceptionReportingService>(new Helium.ErrorReporting.NullExceptionReportingService());

        // LogService is registered under two interfaces as transient, so each resolution creates a
        // separate instance.
        services.AddTransient<IImLog, Logic.Services.Logging.LogService>();
        services.AddTransient<ZalreLia.Abstractions.Interfaces.IImTagLogger, Logic.Services.Logging.LogService>();

        services.AddTransient<IBpmCalculator, Logic.Audio.DummyBpmCalculator>();

        // A singleton, so any state it holds is shared across all requests.
        services.AddSingleton<ITokenAuthentication, TokenAuthentication>();
        services.AddTransient<IExtendedLogging, Helium.Api.Models.V4.Types.ExtendedLogging>();

        // Register all Dal services
        services.AddTransient<Helium.Dal.Core.Abstractions.Interfaces.IConnection, Helium.Dal.Core.Connection>();
        // The data-access classes are scoped, so services resolved within the same request scope
        // share one instance of each.
        services.AddScoped<IDataAccessBase, DataAccessBase>();
        services.AddScoped<IGeneralDataAccess, GeneralDataAccess>();
        services.AddScoped<ISettingsDataAccess, SettingsDataAccess>();
        services.AddScoped<IUserDataAccess, UserDataAccess>();

        // register all the services
        services.AddScoped<ITrackDataAccess, TrackDataAccess>();
        services.AddScoped<IAlbumDataAccess, AlbumDataAccess>();
        services.AddScoped<IArtistDataAccess, ArtistDataAccess>();
        services.AddScoped<IPlaylistDataAccess, PlaylistDataAccess>();
        services.AddScoped<IAlbumCollectionDataAccess, AlbumCollectionDataAccess>();
        services.AddScoped<IImageDataAccess, ImageDataAccess>();
        services.AddScoped<ILabelDataAccess, LabelDataAccess>();
        services.AddScoped<IFolderDataAccess, FolderDataAccess>();
        services.AddScoped<IGenreDataAccess, GenreDataAccess>();
        services.AddScoped<ISmartPlaylistDataAccess, SmartPlaylistDataAccess>();
        services.AddScoped<IStatisticsDataAccess, StatisticsDataAccess>();
        services.AddScoped<IVolumeDataAccess, VolumeDataAccess>();

        // Register all Api services
        services.AddTransient<ISettingsService, SettingsService>();
        services.AddTransient<IUserService, UserService>();
        services.AddTransient<IAuthService, AuthService>();
        services.AddTransient<ILabelService, LabelService>();
        services.AddTransient<ITrackService, TrackService>();
        services.AddTransient<ICacheProvider, Logic.Cache.CacheProvider>();
        services.AddTransient<IGenericDataService, GenericDataService>();
        services.AddTransient<IDatabaseService, DatabaseService>();
        services.AddTransient<IYearsService, YearsService>();
        services.AddTransient<IAlbumService, AlbumService>();
        services.AddTransient<IArtistService, ArtistService>();
        services.AddTransient<IPlaylistService, PlaylistService>();
        // Transient, so any cached data lives only as long as the object that received it.
        services.AddTransient<IAlbumsCache, AlbumsCache>();
        services.AddTransient<ILanguage, Language>();
        services.AddTransient<IAlbumCollectionService, AlbumCollectionService>();
        services.AddTransient<IImageService, ImageService>();
        services.AddTransient<IFolderService, FolderService>();
        services.AddTransient<IGenreService, GenreService>();
        services.AddTransient<IExceptionLess, Composition.Components.ExceptionLess>();
        services.AddTransient<ISmartPlaylistService, SmartPlaylistService>();
        services.AddTransient<IStatisticsService, Logic.Services.StatisticsService>();
        services.AddTransient<ITranscodingService, TranscodingService>();
        services.AddTransient<IAddToDatabaseService, AddToDatabaseService>();
        // A singleton, so every scan anywhere in the process sees the same lock.
        services.AddSingleton<IScanLock, Helium.Abstractions.Classes.ScanLock>();
        services.AddTransient<ITranscodingCachePathBuilder, TranscodingCachePathBuilder>();
        services.AddTransient<ILastFmScrobbler, Logic.V4.External.LastFmScrobbler>();

        // ILanguage is registered a second time. A single resolution uses the last registration,
        // so it is scoped, while IEnumerable<ILanguage> returns both.
        services.AddScoped<ILanguage, Language>();
        services.AddScoped<ITracksCache, TracksCache>();
        // These singletons are created on first use and kept. The IGeneralSettings factory below
        // depends on the image path helper having that single instance.
        services.AddSingleton<IImagePathHelper, Logic.Image.ImagePathHelper>();
        services.AddSingleton<IPremiumVersionValidator, Logic.Helpers.PremiumVersionValidator>();
        services.AddSingleton<IAlbumCollectionsHelper, Logic.Helpers.AlbumCollectionsHelper>();
        services.AddSingleton<IImageResizer, Logic.Image.ImageResizer>();
        services.AddSingleton<IFileSystem, Logic.Helpers.FileSystem>();
        services.AddSingleton<IExtractArtistSettings, ExtractArtistSettings>();
        services.AddSingleton<ZalreLia.Abstractions.Interfaces.IPlatformProvider, Logic.Providers.PlatformProvider>();
        services.AddTransient<ILetterService, LetterService>();
        services.AddTransient<IVolumeService, VolumeService>();
        // BassNetTranscoder takes the ApiHost's IApiConfiguration, which this host does not have.
        services.AddTransient<IAudioTranscoder, Logic.Audio.DummyAudioTranscoder>();
        services.AddSingleton<ZalreLia.Abstractions.Interfaces.ICustomFieldMapper, ZalreLia.Mocks.CustomFieldMapper>();

        // Settings objects
        services.AddScoped<ISharedSettings>((serviceProvider) =>
        {
            // The factory runs once per scope, so AUTO_SPLIT_ALBUM_ARTISTS is read from the
            // database once per scope, and a changed value shows up in the next scope.
            var dataAccess = serviceProvider.GetService<ISettingsDataAccess>();

            return new SharedSettings
            {
                AutoSplitMultipleAlbumArtists = dataAccess.GetBoolSetting("AUTO_SPLIT_ALBUM_ARTISTS")
            };
        });

        services.AddScoped<ZalreLia.Abstractions.Interfaces.IIMTagSettings, IMTagSettings>();

        // As a singleton, the image folders and log file path are computed on first resolution and
        // never recomputed. AddLogFile is the app data folder joined with logs\add_log.txt.
        services.AddSingleton<IGeneralSettings>((serviceProvider) =>
        {
            var imagePathHelper = serviceProvider.GetService<IImagePathHelper>();

            var settings = new GeneralHeliumSettings
            {
                ImageCacheRootFolder = imagePathHelper.GetImageBasePath(ImageType.Streamer),
                AddLogFile = Path.Combine(Utils.Helpers.FileSystemHelper.GetAppDataFolder(), @"logs\add_log.txt"),
                LabelImageFolder = imagePathHelper.GetImageBasePath(ImageType.Label),
                ArtistImageFolder = imagePathHelper.GetImageBasePath(ImageType.Artist),
                AlbumImageFolder = imagePathHelper.GetImageBasePath(ImageType.Album)
            };

            return settings;
        });

        // Registered as its own concrete type, with one instance per scope.
        services.AddScoped<Helium.Api.Models.ViewModels.ReleaseTypeViewModel>();

        // Runs after everything above. If it registers any of these service types again, its
        // registration is the one a single resolution returns.
        HeliumServiceRegistration.RegisterServices(services);
    }
}
