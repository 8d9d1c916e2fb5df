/*
 * Registers the core Helium services with the container, covering database helpers, the scan lock,
 * the repositories that scan and update the database, picture handling, artist extraction, and the
 * tag-to-string template parsers with their audio file factory. Repositories are scoped to a
 * request or hub invocation, template parsers and lookup helpers are singletons, and the rest are
 * transient. The ImagePathHelper and IImagePathHelper aliases in the usings pin those names to the
 * non-V4 image path types, which keeps them apart from the V4 pair registered in ApiServicesV4.
 */
using Helium.Abstractions.Interfaces;
using Helium.Abstractions.Interfaces.Helpers;
using Helium.Abstractions.Interfaces.TagToFilename;
using Helium.Core.Utils;
using Helium.Dal.Core.Abstractions.Interfaces;
using Helium.Dal.Core.Helpers;
using Helium.Dal.Core.Repositories;
using Helium.Dal.Core.Repositories.Base;
using Helium.Dal.Core.Types;
using Helium.TagToString;
using Helium.TagToString.TemplateStringParsers;
using ZalreLia.Abstractions.Factories;
using ZalreLia.Abstractions.Interfaces;
using ZalreLia.Factories;
using ZalreLia.Helpers;
using Microsoft.Extensions.DependencyInjection;
using ImagePathHelper = Helium.Api.Logic.Image.ImagePathHelper;
using IImagePathHelper = Helium.Api.Models.Interfaces.IImagePathHelper;

namespace Helium.Api.Common.Infrastructure.Composition.Components
{
    public static class HeliumServices
    {
        public static void RegisterHeliumServices(this IServiceCollection services)
        {
            services.AddTransient<IUserVariables, UserVariables>();
            services.AddTransient<IDatabaseHelpers, DatabaseHelpers>();
            // DatabaseHelpers also backs the Dal interface of the same name. The two registrations
            // are independent, so each resolution of either interface yields its own transient
            // instance.
            services.AddTransient<Helium.Abstractions.Interfaces.Dal.IDatabaseHelpers, DatabaseHelpers>();
            services.AddTransient<IPictureCacheHelper, PictureCacheHelper>();
            // A single ScanLock exists for the whole container, so every scope and thread sees the
            // same lock.
            services.AddSingleton<IScanLock, Helium.Abstractions.Classes.ScanLock>();
            services.AddTransient<IQueryEngine, QueryEngine>();
            services.AddScoped<IRepositoryBase, RepositoryBaseNew>();
            services.AddScoped<ISmartPlaylist, SmartPlaylistsRepository>();
            services.AddScoped<IAlbumSummaryUpdaterRepository, AlbumSummaryUpdaterRepository>();
            services.AddScoped<IUpdateDetailRepository, UpdateDetailRepository>();
            services.AddScoped<IUpdateDatabaseRepository, UpdateDatabaseRepository>();
            // UpdateDatabaseRepository backs two interfaces through two separate scoped
            // registrations, so within one scope each interface gets its own instance rather than
            // a shared one.
            services.AddScoped<IGenericSubtrackDataSetter, UpdateDatabaseRepository>();
            services.AddScoped<IArtistUpdaterRepository, ArtistUpdaterRepository>();
            services.AddScoped<IPictureCache, PictureCache>();
            services.AddScoped<IGenreRepository, GenreRepository>();
            services.AddScoped<ILabelRepository, LabelRepository>();
            services.AddScoped<ISimilarTracks, SimilarTracksRepository>();
            services.AddScoped<ISimilarAlbums, SimilarAlbumsRepository>();
            // Scoped, so all consumers resolved in one scope share one AddToDatabaseRepository.
            services.AddScoped<IAddToDb, AddToDatabaseRepository>();
            // Singletons like this are built once from the root provider and shared across all
            // scopes.
            services.AddSingleton<IArtistDatabaseHelpers, ArtistDatabaseHelpers>();
            services.AddTransient<IPictureManager, PictureManager>();
            // Transient, so each consumer that resolves IRecursiveScan gets a fresh instance.
            services.AddTransient<IRecursiveScan, RecursiveScan>();
            services.AddTransient<IImagePathHelper, ImagePathHelper>();
            services.AddTransient<IAlbumHandlingHelpers, AlbumHandlingHelpers>();
            services.AddSingleton<IUserManager, UserManager>();
            // Qualified with Helium.Core.Utils to bind the PasswordProvider from that namespace.
            services.AddSingleton<IPasswordProvider, Helium.Core.Utils.PasswordProvider>();
            services.AddSingleton<IExtractArtistHelper, ExtractArtistHelper>();
            services.AddSingleton<IExtractArtistListHandler, ExtractArtistListHandler>();
            services.AddSingleton<IFromGenerator, Helium.Core.Utils.FromGenerator>();
            // Fully qualified because the class name matches its own namespace,
            // Helium.TagToString, so the bare name would not resolve to the type.
            services.AddTransient<ITagToString, Helium.TagToString.TagToString>();
            // The template string parsers are singletons, so one instance of each is shared by
            // every consumer.
            services.AddSingleton<INeonTrackTemplateStringParser, NeonTrackTemplateStringParser>();
            services.AddSingleton<INeonAlbumTemplateStringParser, NeonAlbumTemplateStringParser>();
            services.AddSingleton<INeonArtistTemplateStringParser, NeonArtistTemplateStringParser>();
            services.AddSingleton<IAudioFileTemplateParser, AudioFileTemplateParser>();
            services.AddSingleton<IIMAudioFileTemplateStringParser, IMAudioFileTemplateStringParser>();
            // The audio file factory is transient, so each consumer gets a new factory.
            services.AddTransient<IIMAudioFileFactory, IMAudioFileFactory>();
            // The supported-extension list is a singleton, so one instance is shared by every
            // consumer.
            services.AddSingleton<ISupportedFileExtensions, SupportedFileExtensions>();
        }
    }
}
