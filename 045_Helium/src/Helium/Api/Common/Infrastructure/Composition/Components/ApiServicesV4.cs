/*
 * Registers the V4 API layer with the dependency injection container, binding each data-access,
 * service, cache and audio interface to its implementation. Data-access classes are scoped, so all
 * resolutions within one request or hub invocation share a single instance. Most services are
 * transient and are built fresh each time they are resolved, while a few shared helpers are
 * singletons. This extension must run at startup, before the service provider is built. If a later
 * registration uses the same interface, resolving a single service returns that last one.
 */
using Microsoft.Extensions.DependencyInjection;
using Helium.Api.Dal.Core.V4;
using Helium.Api.Dal.Core.V4.Base;
using Helium.Api.Models.V4.Interfaces;
using Helium.Api.Models.V4.Interfaces.Cache;
using Helium.Api.Models.V4.Interfaces.Data;
using Helium.Api.Models.V4.Interfaces.Services;
using Helium.Api.Models.V4.ViewModels;
using Helium.Api.Logic.V4.Cache;
using Helium.Api.Logic.V4.External;
using Helium.Api.Logic.V4.Helpers;
using Helium.Api.Logic.V4.Services;
using Helium.Api.Logic.V4.Audio;
using Helium.Api.Logic.V4.Infrastructure;

namespace Helium.Api.Common.Infrastructure.Composition.Components
{
    public static class ApiServicesV4
    {
        public static void RegisterApiV4Services(this IServiceCollection services)
        {
            // Scoped, so every V4 data-access object resolved in the same scope is one instance,
            // shared by all services that depend on it during that request.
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

            // Transient services get a new instance on every resolution, but their scoped
            // data-access dependencies still come from the scope they are resolved in.
            services.AddTransient<ISettingsService, SettingsService>();
            services.AddTransient<IUserService, UserService>();
            services.AddTransient<IAuthService, AuthService>();
            services.AddTransient<ILabelService, LabelService>();
            services.AddTransient<ITrackService, TrackService>();
            services.AddTransient<ICacheProvider, CacheProvider>();
            services.AddTransient<IGenericDataService, GenericDataService>();
            services.AddTransient<IDatabaseService, DatabaseService>();
            services.AddTransient<IYearsService, YearsService>();
            services.AddTransient<IAlbumService, AlbumService>();
            services.AddTransient<IArtistService, ArtistService>();
            services.AddTransient<IPlaylistService, PlaylistService>();
            services.AddTransient<IAlbumsCache, AlbumsCache>();
            // Namespace-qualified to bind the Language class from Logic.V4.Services.
            services.AddTransient<ILanguage, Logic.V4.Services.Language>();
            services.AddTransient<IAlbumCollectionService, AlbumCollectionService>();
            // Both sides are fully qualified to choose the V4 image service interface and the
            // implementation in Logic.V4.Image.
            services.AddTransient<Helium.Api.Models.V4.Interfaces.Services.IImageService, Logic.V4.Image.ImageService>();
            services.AddTransient<IFolderService, FolderService>();
            services.AddTransient<IGenreService, GenreService>();
            services.AddTransient<IExceptionLess, ExceptionLess>();
            services.AddTransient<ISmartPlaylistService, SmartPlaylistService>();
            services.AddTransient<IStatisticsService, StatisticsService>();
            services.AddTransient<ITranscodingService, TranscodingService>();
            services.AddTransient<IAddToDatabaseService, AddToDatabaseService>();
            services.AddTransient<ITranscodingCachePathBuilder, TranscodingCachePathBuilder>();
            services.AddTransient<ILastFmScrobbler, LastFmScrobbler>();
            // The tracks cache is scoped, unlike the transient albums cache above, so one instance
            // is shared across a scope.
            services.AddScoped<ITracksCache, TracksCache>();
            // Singletons are created once for the container's lifetime and shared by every request
            // and thread.
            services.AddSingleton<IPremiumVersionValidator, PremiumVersionValidator>();
            services.AddSingleton<IFileSystem, FileSystem>();
            services.AddTransient<ILetterService, LetterService>();
            services.AddTransient<IVolumeService, VolumeService>();
            // This IImagePathHelper resolves through the V4 usings, so it is a separate
            // registration from the aliased IImagePathHelper in HeliumServices.
            services.AddSingleton<IImagePathHelper, ImagePathHelper>();
            
            // Registered as its own concrete type, so consumers request ReleaseTypeViewModel
            // directly and get one instance per scope.
            services.AddScoped<ReleaseTypeViewModel>();

            services.AddTransient<ICheckVersionService, CheckVersionService>();
            // The transcoder and BPM calculator are BassNet adapters exposed through V4
            // interfaces. They are transient, so each consumer gets its own instance.
            services.AddTransient<IAudioTranscoder, BassNetTranscoderV4Adapter>();
            services.AddTransient<IBpmCalculator, BassNetBpmCalculatorV4Adapter>();
            // The token authentication adapter is a singleton, so one instance serves the whole
            // application.
            services.AddSingleton<ITokenAuthentication, TokenAuthenticationV4Adapter>();
            services.AddTransient<IStreamerVersionHelper, StreamerVersionHelperV4Adapter>();
        }
    }
}
