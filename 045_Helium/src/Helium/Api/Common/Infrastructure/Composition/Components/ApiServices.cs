/*
 * Registers the API's configuration, data access, logic, cache, audio, image and settings services
 * with the .NET dependency injection container, then passes the same collection to
 * HeliumServices.RegisterHeliumServices. One ApiConfiguration instance from the caller answers
 * five configuration interfaces. Data access classes and per-request caches are scoped, most logic
 * services are transient, and shared helpers and notifiers are singletons. BPM calculation, audio
 * analysis and transcoding use Bass-based types on Windows and dummy types on other platforms. Two
 * settings objects are built by factories that resolve other registered services, so those
 * services must be registered in the same collection.
 */
using Helium.Abstractions.Interfaces;
using Helium.Abstractions.Interfaces.Helpers;
using Helium.Api.Common.Hubs;
using Helium.Api.Configuration;
using Helium.Api.Dal.Core;
using Helium.Api.Logic.Audio;
using Helium.Api.Logic.Cache;
using Helium.Api.Logic.External;
using Helium.Api.Logic.Helpers;
using Helium.Api.Logic.Image;
using Helium.Api.Logic.Providers;
using Helium.Api.Logic.Services;
using Helium.Api.Logic.Services.Logging;
using Helium.Api.Logic.V4.Cache;
using Helium.Api.Logic.V4.External;
using Helium.Api.Logic.V4.Services;
using Helium.Api.Dal.Core.V4;
using Helium.Api.Dal.Core.V4.Base;
using Helium.Api.Models.Interfaces;
using Helium.Api.Models.Interfaces.Cache;
using Helium.Api.Models.Interfaces.Data;
using Helium.Api.Models.Interfaces.Services;
using Helium.Api.Models.Interfaces.StreamerConfiguration;
using Helium.Api.Models.Types;
using Helium.Api.Models.V4.Settings;
using Helium.Api.Models.ViewModels;
using Helium.Api.Utils.Helpers;
using Helium.Dal.Core.Abstractions.Interfaces;
using Helium.Dal.Core.Repositories.AutoEnqueue;
using Helium.Api.Common.Models;
using ZalreLia.Abstractions.Interfaces;
using ZalreLia.Helpers;
using ImLicenseManager;
using Microsoft.Extensions.DependencyInjection;
using Streamer.Models.Api;

namespace Helium.Api.Common.Infrastructure.Composition.Components;

public static class ApiServices
{
    
    /// <summary>
    /// Call all the services to register with the .net DI
    /// </summary>
    /// <param name="services"></param>
    /// <param name="apiConfiguration"></param>
    public static void RegisterApiServices(this IServiceCollection services, ApiConfiguration apiConfiguration)
    {
        services.AddSingleton<IConnectionProps, ApiConnectionProps>();
        // Each factory returns the captured apiConfiguration, so although the lifetime is
        // transient, every resolution of these configuration interfaces yields that one shared
        // object.
        services.AddTransient<Helium.Dal.Core.Abstractions.Interfaces.IConnectionData>(c => apiConfiguration);
        services.AddTransient<Helium.Abstractions.Interfaces.IConnectionData>(c => apiConfiguration);
        services.AddTransient<IApiConfiguration>(c => apiConfiguration);
        // The Streamer.Api controllers read the same configuration as IStreamerConfiguration.
        services.AddTransient<IStreamerConfiguration>(c => apiConfiguration);
        
        //Helpers
        services.AddSingleton<IImLicenseManager>(s =>
        {
            // The factory runs on first resolution, and that single instance is then reused for
            // the lifetime of the container.
            return new ImLicenseManager.ImLicenseManager(12);
        });

        services.AddTransient<IStreamerVersionHelper, ApiVersionHelper>();
        services.AddTransient<ICheckVersionService, CheckVersionService>();
        
        // For models
        services.AddTransient<IHeliumUser, HeliumUser>();
        services.AddTransient<ICurrentUser, HeliumCurrentUser>();
        services.AddScoped<IHeliumRemoteUser, HeliumRemoteUser>();
        // LogService backs both logging interfaces; because it is transient, each resolution of
        // either interface creates a separate LogService instance.
        services.AddTransient<IImLog, LogService>();
        services.AddTransient<IImTagLogger, LogService>();
        // The platform is checked once at registration time, so the choice is fixed for the
        // process; non-Windows hosts get the dummy implementations here and for analysis and
        // transcoding below.
        if (OperatingSystem.IsWindows())
        {
            services.AddTransient<IBpmCalculator, Logic.Win.Bass.BassNetBpmCalculator>();
        } else
        {
            services.AddTransient<IBpmCalculator, DummyBpmCalculator>();
        }
        if (OperatingSystem.IsWindows())
        {
            services.AddTransient<IAudioAnalyzer, Logic.Win.Bass.BassNetAudioAnalyzer>();
        } else
        {
            services.AddTransient<IAudioAnalyzer, DummyAudioAnalyzer>();
        }

        // As a singleton, one TokenAuthentication instance is shared by every consumer in the
        // process.
        services.AddSingleton<ITokenAuthentication, TokenAuthentication>();
        services.AddTransient<IExtendedLogging, Helium.Api.Models.V4.Types.ExtendedLogging>();

        // Data Access Layer
        services.AddTransient<Helium.Dal.Core.Abstractions.Interfaces.IConnection, Helium.Dal.Core.Connection>();
        // Data access types are scoped, so within one request or other scope, every consumer of an
        // interface shares a single instance.
        services.AddScoped<IDataAccessBase, DataAccessBase>();
        services.AddScoped<IGeneralDataAccess, GeneralDataAccess>();
        services.AddScoped<ISettingsDataAccess, SettingsDataAccess>();
        services.AddScoped<IUserDataAccess, UserDataAccess>();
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
        
        // Logic layer
        services.AddTransient<ISettingsService, SettingsService>();
        services.AddTransient<IUserService, UserService>();
        services.AddTransient<IAuthService, AuthService>();
        services.AddTransient<ILabelService, LabelService>();
        services.AddTransient<ITrackService, TrackService>();
        services.AddTransient<ITagFileWriteService, TagFileWriteService>();
        
        // Logic services
        services.AddTransient<ICacheProvider, Helium.Api.Logic.Cache.CacheProvider>();
        services.AddTransient<IGenericDataService, GenericDataService>();
        services.AddTransient<IDatabaseService, DatabaseService>();
        services.AddTransient<IYearsService, YearsService>();
        services.AddTransient<IReleaseTypesService, ReleaseTypesService>();
        services.AddTransient<ISeriesService, SeriesService>();
        services.AddTransient<IInitialKeysService, InitialKeysService>();
        services.AddTransient<ITemperaturesService, TemperaturesService>();
        services.AddTransient<IAlbumService, AlbumService>();
        services.AddTransient<IArtistService, ArtistService>();
        services.AddTransient<IPlaylistService, PlaylistService>();
        services.AddTransient<IAlbumsCache, AlbumsCache>();
        services.AddTransient<ILanguage, Language>();
        services.AddTransient<IAlbumCollectionService, AlbumCollectionService>();
        services.AddTransient<ICountryFlagMappingService, CountryFlagMappingService>();
        services.AddTransient<IImageService, ImageService>();
        services.AddTransient<IFolderService, FolderService>();
        services.AddTransient<IGenreService, GenreService>();
        services.AddTransient<ICountryInsightService, CountryInsightService>();
        services.AddTransient<IExceptionLess, ExceptionLess>();
        services.AddTransient<ISmartPlaylistService, SmartPlaylistService>();
        services.AddTransient<IStatisticsService, Helium.Api.Logic.Services.StatisticsService>();
        services.AddTransient<ITranscodingService, TranscodingService>();
        services.AddTransient<IAddToDatabaseService, AddToDatabaseService>();
        services.AddTransient<ITranscodingCachePathBuilder, TranscodingCachePathBuilder>();
        
        services.AddTransient<ILastFmScrobbler, LastFmScrobbler>();
        services.AddTransient<IArtistInfoDownloadService, ArtistInfoDownloadService>();
        services.AddTransient<IArtistPictureService, ArtistPictureService>();
        services.AddTransient<IAlbumPictureService, AlbumPictureService>();
        services.AddTransient<ICdRipDownloadService, CdRipDownloadService>();
        // The notifiers are singletons, so every consumer in the process receives the same
        // instance, unlike the transient download services registered beside them.
        services.AddSingleton<IArtistInfoNotifier, ArtistInfoNotifier>();
        services.AddTransient<ILyricsDownloadService, LyricsDownloadService>();
        services.AddSingleton<ILyricsNotifier, LyricsNotifier>();
        

        // ILanguage is also registered as transient above. A single resolution gets this scoped
        // one because the last registration wins, while IEnumerable<ILanguage> yields both.
        services.AddScoped<ILanguage, Language>();
        services.AddScoped<ITracksCache, TracksCache>();
        services.AddScoped<IFoldersCache, FoldersCache>();
        
        // The IGeneralSettings factory below resolves this singleton to derive its image cache and
        // image folder paths.
        services.AddSingleton<IImagePathHelper, ImagePathHelper>();
        
        // Helpers
        services.AddSingleton<IPremiumVersionValidator, PremiumVersionValidator>();
        // This data access type is a singleton, unlike the scoped data access classes registered
        // above.
        services.AddSingleton<ICountryFlagMappingDataAccess, CountryFlagMappingDataAccess>();
        services.AddSingleton<IAlbumCollectionsHelper, AlbumCollectionsHelper>();
        services.AddSingleton<IImageResizer, ImageResizer>();
        services.AddSingleton<IFileSystem, FileSystem>();
        
        services.AddSingleton<IExtractArtistSettings, ExtractArtistSettings>();
        services.AddSingleton<IPlatformProvider, PlatformProvider>();
        
        services.AddTransient<IVfxShaderService, VfxShaderService>();
        services.AddTransient<ILetterService, LetterService>();
        services.AddTransient<IVolumeService, VolumeService>();

        if (OperatingSystem.IsWindows())
        {
            services.AddTransient<IAudioTranscoder, Logic.Win.Bass.BassNetTranscoder>();
        } else
        {
            services.AddTransient<IAudioTranscoder, DummyAudioTranscoder>();
        }
        
        services.AddTransient<IAutoEnqueueService, AutoEnqueueService>();
        // The repository is scoped like the other data access types, while AutoEnqueueService is
        // transient.
        services.AddScoped<IAutoEnqueue, AutoEnqueueRepository>();
        
        // ZalreLia Abstractions
        services.AddSingleton<ICustomFieldMapper, ZalreLia.Mocks.CustomFieldMapper>();
        
        
        // Module settings
        services.AddScoped<ISharedSettings>(serviceProvider =>
        {
            // This is resolved from the current scope, so the setting is read once per scope. If
            // ISettingsDataAccess were not registered, GetService would return null and the next
            // call would throw NullReferenceException.
            var settingsDataAccess = serviceProvider.GetService<ISettingsDataAccess>();
            // Only AutoSplitMultipleAlbumArtists is set here; any other SharedSettings members
            // keep their defaults.
            return new SharedSettings
            {
                AutoSplitMultipleAlbumArtists = settingsDataAccess.GetBoolSetting("AUTO_SPLIT_ALBUM_ARTISTS")
            };
        });
        
        services.AddScoped<IIMTagSettings, IMTagSettings>();
        
        // As a singleton, this factory runs once on first resolution, so the cache root and image
        // folders are computed then and reused afterwards.
        services.AddSingleton<IGeneralSettings>(serviceProvider =>
        {
            var imagePathHelper = serviceProvider.GetService<IImagePathHelper>();
            var generalHeliumSettings = new GeneralHeliumSettings
            {
                ImageCacheRootFolder = imagePathHelper.GetPictureCacheRoot(),
                
                AddLogFile = Path.Combine(FileSystemHelper.GetAppDataFolder(), @"logs\add_log.txt"),
                LabelImageFolder = imagePathHelper.GetImageBasePath(ImageType.Label),
                ArtistImageFolder = imagePathHelper.GetImageBasePath(ImageType.Artist),
                AlbumImageFolder = imagePathHelper.GetImageBasePath(ImageType.Album),
            };

            return generalHeliumSettings;
        });

        // Register ViewModels (some ViewModels have DI dependencies)
        services.AddScoped<ReleaseTypeViewModel>();

        // Register Helium services
        HeliumServices.RegisterHeliumServices(services);
    }
}
