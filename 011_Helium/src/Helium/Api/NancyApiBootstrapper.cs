using Helium.Abstractions.Interfaces;
using Helium.Abstractions.Interfaces.Dal;
using Helium.Api.Dal;
using Helium.Api.Dal.Repositories;
using Helium.Api.Models;
using Helium.Dal.Core.Helpers;
using Helium.Dal.Core.Repositories;
using ZalreLia.Abstractions.Interfaces;
using Nancy;
using Nancy.Authentication.Token;
using Nancy.Bootstrapper;
using Neon.Api.Pcl.Models.Interfaces;
using System;

namespace Helium.Api
{
    /// <summary>
    /// Wires TinyIoC registrations and token authentication for the API.
    /// </summary>
    public class NancyApiBootstrapper : DefaultNancyBootstrapper
    {
	    /// <summary>
	    /// Must be called before the container resolves ILastfmSubmitter, because the registration
	    /// invokes this factory on each resolve.
	    /// </summary>
	    public void RegisterLastFm(Func<ILastfmSubmitter> factory)
	    {
		    _lastFmSubmitter = factory;
	    }

	    private Func<ILastfmSubmitter> _lastFmSubmitter;

        protected override void ConfigureApplicationContainer(Nancy.TinyIoc.TinyIoCContainer container)
        {
			// Register just-in-time objects with the IoC container
			container.Register<IConnection>((c, p) => { return new Connection(ApiConnectionData.ConnectionData); });
	        // Connection data is read from the static ApiConnectionData on every resolve, not
	        // captured at startup.
	        container.Register<IConnectionData>((c, p) => { return ApiConnectionData.ConnectionData; });

	        container.Register<IPasswordProvider, PasswordProvider>();

	        container.Register<ITokenizer, Tokenizer>();
	        container.Register<IDatabaseHelpers, DatabaseHelpers>();

	        container.Register<IGeneralSettings, ApiGeneralSettings>();
	        container.Register<ILog, ApiLog>();

	        container.Register<IImageResizer, ApiImageResizer>();
	        container.Register<IPictureCacheHelper, PictureCacheHelper>();
	        container.Register<IArtistDatabaseHelpers, ArtistDatabaseHelpers>();
	        container.Register<IUserManager, ApiUserManager>();
	        container.Register<IExtendedLogging, ExtendedLogger>();

	        // Resolving this before RegisterLastFm has run throws, since the factory field is
	        // still null.
	        container.Register<ILastfmSubmitter>((c, p) => _lastFmSubmitter());
		}

        /// <summary>
        /// The bootstrapper enables you to reconfigure the composition of the framework,
        /// by overriding the various methods and properties.
        /// For more information https://github.com/NancyFx/Nancy/wiki/Bootstrapper
        /// </summary>
        protected override void RequestStartup(Nancy.TinyIoc.TinyIoCContainer container, IPipelines pipelines, NancyContext context)
        {
            // The tokenizer and resolver are resolved per request, so the resolver picks up the
            // request-scoped user repository.
            TokenAuthenticationConfiguration tokenConfiguration = new TokenAuthenticationConfiguration(container.Resolve<ITokenizer>(), container.Resolve<HeliumUserIdentityResolver>());
            TokenAuthentication.Enable(pipelines, tokenConfiguration);
            // No registrations should be performed in here, however you may
            // resolve things that are needed during application startup.
            base.RequestStartup(container, pipelines, context);
        }

        /// <summary>
        /// Register request-specific classes
        /// </summary>
        /// <remarks>
        /// Register all request-specific classes here
        /// so they may have a request-specific lifetime (only exist for the current request). 
        /// This registration will override any existing registrations of the same type
        /// and will also be automatically disposed when the request process is complete.
        /// </remarks>
        /// <param name="container">The container that will be disposed once it leaves scope</param>
        /// <param name="context">Current context</param>
		protected override void ConfigureRequestContainer(Nancy.TinyIoc.TinyIoCContainer container, NancyContext context)
		{
			// Pass an instance of IHeliumApiUser based on the current request context into the container
			container.Register<IHeliumApiUser>((c, p) => new HeliumApiUser(context));
			// Per-request registrations below override application-level ones and are disposed
			// with the request container.
			container.Register<ICurrentUser, ApiCurrentUser>();

			// Register dependencies
			container.Register<IQueryEngine, QueryEngine>();

			container.Register<IApiPlaylistsRepository, ApiPlaylistsRepository>();
			container.Register<IApiUserRepository, ApiUserRepository>();
			container.Register<IApiAlbumsRepository, ApiAlbumsRepository>();
			container.Register<IApiArtistsRepository, ApiArtistsRepository>();
			container.Register<IApiAlbumArtistsRepository, ApiAlbumArtistsRepository>();
			container.Register<IApiGenreRepository, ApiGenreRepository>();
			container.Register<IApiCollectionsRepository, ApiCollectionsRepository>();
			container.Register<IApiTracksRepository, ApiTracksRepository>();
			container.Register<IApiYearsRepository, ApiYearsRepository>();
			container.Register<IApiLabelsRepository, ApiLabelsRepository>();
			container.Register<IApiStreamRepository, ApiStreamRepository>();
			container.Register<IApiRatingsRepository, ApiRatingsRepository>();

			container.Register<ISimilarAlbums, SimilarAlbumsRepository>();
			container.Register<ISimilarTracks, SimilarTracksRepository>();
			container.Register<ISimilarArtists, SimilarArtistsRepository>();
			container.Register<ISmartPlaylist, SmartPlaylistsRepository>();
			container.Register<IArtistUpdaterRepository, ArtistUpdaterRepository>();
			container.Register<IAlbumSummaryUpdaterRepository, AlbumSummaryUpdaterRepository>();

			// Replaces the application-level IConnection factory with a per-request instance.
			container.Register<IConnection, Connection>();
		}
    }
}
