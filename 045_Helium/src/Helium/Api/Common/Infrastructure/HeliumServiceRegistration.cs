/*
 * Fills a service collection with the Helium data-access, image, user and tag-to-filename
 * services, mapping each interface to the class the container builds for it. Nothing runs here
 * beyond registration; the lifetime on each line decides sharing. Transient builds a new object
 * per resolution, scoped shares one per scope (per request in ASP.NET Core), and singleton shares
 * one for the container's whole life.
 */
using Helium.Abstractions.Interfaces;
using Helium.Abstractions.Interfaces.Helpers;
using Helium.Api.Logic.Image;
using Helium.Api.Models.Interfaces;
using Helium.Core.Utils;
using Helium.Dal.Core;
using Helium.Dal.Core.Abstractions.Interfaces;
using Helium.Dal.Core.Helpers;
using Helium.Dal.Core.Repositories;
using Helium.Dal.Core.Repositories.Base;
using Helium.Dal.Core.Types;
using ZalreLia.Abstractions.Interfaces;
using Helium.TagToString;
using Helium.Abstractions.Interfaces.TagToFilename;
using Helium.TagToString.TemplateStringParsers;
using ZalreLia.Abstractions.Factories;
using ZalreLia.Factories;
using ZalreLia.Helpers;
using Helium.Core;
using Microsoft.Extensions.DependencyInjection;

namespace Helium.Api.Common.Infrastructure
{

    public class HeliumServiceRegistration
    {
        /// <summary>
        /// Static and stateless, so calling it twice on the same collection adds every registration
        /// again.
        /// </summary>
        public static void RegisterServices(IServiceCollection services)
        {
            #region Base

            services.AddTransient<IUserVariables, UserVariables>();
            services.AddTransient<IDatabaseHelpers, DatabaseHelpers>();
            // The same DatabaseHelpers class also serves the identically named interface from the
            // Dal abstractions namespace, so consumers of either type get a fresh DatabaseHelpers.
            services.AddTransient<Helium.Abstractions.Interfaces.Dal.IDatabaseHelpers, DatabaseHelpers>();
            services.AddTransient<IQueryEngine, QueryEngine>();
            
            #endregion
        
            #region Repositories

            services.AddScoped<IRepositoryBase, RepositoryBaseNew>();
            services.AddScoped<ISmartPlaylist, SmartPlaylistsRepository>();
            
            services.AddScoped<IAlbumSummaryUpdaterRepository,       AlbumSummaryUpdaterRepository>();
            services.AddScoped<IUpdateDetailRepository,              UpdateDetailRepository>();
            services.AddScoped<IUpdateDatabaseRepository,            UpdateDatabaseRepository>();
            // UpdateDatabaseRepository is registered again under a second interface. These are
            // separate registrations, so within one scope a consumer of IUpdateDatabaseRepository
            // and one of IGenericSubtrackDataSetter receive two different instances.
            services.AddScoped<IGenericSubtrackDataSetter,           UpdateDatabaseRepository>();
            
            
            
            services.AddScoped<IArtistUpdaterRepository,               ArtistUpdaterRepository>();
            services.AddScoped<IPictureCache,                          PictureCache>();
            services.AddScoped<IGenreRepository,                       GenreRepository>();
            services.AddScoped<ILabelRepository,                       LabelRepository>();
            services.AddScoped<IAddToDb,                               AddToDatabaseRepository>();
            services.AddScoped<ISimilarTracks,                         SimilarTracksRepository>();
            services.AddScoped<ISimilarAlbums,                         SimilarAlbumsRepository>();
            
            services.AddScoped<IAddToDb,                               AddToDatabaseRepository>();
            services.AddScoped<IAddToDb,                               AddToDatabaseRepository>();
            services.AddScoped<IAddToDb,                               AddToDatabaseRepository>();
            
            #endregion
        
            #region Helpers
            
            // As a singleton it lives as long as the container, so any dependency it takes should
            // be singleton or transient; taking one of the scoped repositories above would keep
            // the first scope's instance.
            services.AddSingleton<IArtistDatabaseHelpers, ArtistDatabaseHelpers>();

            services.AddTransient<IPictureManager, PictureManager>();
            services.AddTransient<IPictureCacheHelper, PictureCacheHelper>();
            services.AddTransient<IRecursiveScan,  RecursiveScan>();
            services.AddTransient<IImagePathHelper, ImagePathHelper>();
            services.AddTransient<IAlbumHandlingHelpers, AlbumHandlingHelpers>();
            #endregion

            #region ZalreLia
            
            // These are singletons, so one instance, and whatever state it holds, is shared by all
            // requests.
            services.AddSingleton<IUserManager, UserManager>();
            services.AddSingleton<IPasswordProvider, Helium.Core.Utils.PasswordProvider>();
            services.AddSingleton<IExtractArtistHelper, ExtractArtistHelper>();
            services.AddSingleton<IExtractArtistListHandler, ExtractArtistListHandler>();
            
            #endregion

            #region TagToFilename

            // Here TagToString on its own resolves to the Helium.TagToString namespace, so the
            // class is named through that namespace.
            services.AddTransient<ITagToString, TagToString.TagToString>();
            // The template-string parsers are shared singletons, whereas TagToString and
            // IIMAudioFileFactory get a new instance on every resolution.
            services.AddSingleton<INeonTrackTemplateStringParser, NeonTrackTemplateStringParser>();
            services.AddSingleton<INeonAlbumTemplateStringParser, NeonAlbumTemplateStringParser>();
            services.AddSingleton<INeonArtistTemplateStringParser, NeonArtistTemplateStringParser>();
            services.AddSingleton<IAudioFileTemplateParser, AudioFileTemplateParser>();
            services.AddSingleton<IIMAudioFileTemplateStringParser, IMAudioFileTemplateStringParser>();
            services.AddTransient<IIMAudioFileFactory, IMAudioFileFactory>();

            services.AddSingleton<ISupportedFileExtensions, SupportedFileExtensions>();

            #endregion
            
        }
    }
    
}
