/*
 * Gives code that is not built by constructor injection one static route into an Autofac
 * container. SetContainer must run with the built container before any Resolve call or property
 * read; until then the shared field is null and those calls throw. Instance hands out one lazily
 * created locator, and each property is a thin Resolve<T>() call, so every read goes back to the
 * container. Whether two reads return the same object depends on how that service was registered,
 * not on this class. The container is static, so calling SetContainer again changes what every
 * locator resolves from then on.
 */
using Autofac;
using Helium.Abstractions.Interfaces;
using Helium.Abstractions.Interfaces.WordReplacerCapitalizer;
using Helium.App.Classes.BassHelpers;
using ZalreLia.Abstractions.Interfaces;
using System;

namespace Helium.App.Infrastructure.Bootstrapper
{
    public class ServiceLocator
    {
        /// <summary>
        /// Static, so every ServiceLocator reads the same container; stays null until SetContainer
        /// is called.
        /// </summary>
        private static IContainer _container;
        private static ServiceLocator _instance;

        /// <summary>
        /// Can be called more than once; the last container passed wins for all later resolves.
        /// </summary>
        public static void SetContainer(IContainer container)
        {
            // A null container is rejected here, so a null container can never be installed.
            _container = container ?? throw new ArgumentNullException(nameof(container));
        }

        /// <summary>
        /// The locator keeps no state of its own beyond the static container, so any instance
        /// resolves the same services.
        /// </summary>
        public static ServiceLocator Instance => _instance ??= new ServiceLocator();

        /// <summary>
        /// Autofac throws if T has no registration, so a missing registration surfaces here at the
        /// first read of the matching property.
        /// </summary>
        public T Resolve<T>() where T : class
        {
            return _container.Resolve<T>();
        }

        /// <summary>
        /// For types known only at run time; the caller must cast the returned object.
        /// </summary>
        public object Resolve(Type type)
        {
            return _container.Resolve(type);
        }

        /// <summary>
        /// Resolves on every read; callers that need the service repeatedly can keep the returned
        /// reference instead of reading the property again.
        /// </summary>
        public IImLog Log => Resolve<IImLog>();

        public IEncoderSettings EncoderSettings => Resolve<IEncoderSettings>();

        public ISupportedFileExtensions SupportedFileExtensions => Resolve<ISupportedFileExtensions>();

        public IWordReplacerCapitalizer WordReplacerCapitalizer => Resolve<IWordReplacerCapitalizer>();

        /// <summary>
        /// Like the other properties, this does no caching, so a per-dependency registration would
        /// yield a new player on each read.
        /// </summary>
        public IBassPlayer BassPlayer => Resolve<IBassPlayer>();

        public Helium.App.Classes.BassHelpers.IBassWaveformHelper BassWaveform => Resolve<Helium.App.Classes.BassHelpers.IBassWaveformHelper>();

        public Helium.App.Classes.IEventAggregator EventAggregator => Resolve<Helium.App.Classes.IEventAggregator>();

        public Helium.App.Helpers.View.IViewFactory ViewFactory => Resolve<Helium.App.Helpers.View.IViewFactory>();

        public IImTelemetryClient ImTelemetryClient => Resolve<IImTelemetryClient>();

        /// <summary>
        /// The type names are fully qualified here, so these members need no matching using
        /// directive at the top of the file.
        /// </summary>
        public Helium.Dal.Core.Abstractions.Interfaces.IConnectionData ConnectionData => Resolve<Helium.Dal.Core.Abstractions.Interfaces.IConnectionData>();

        public Helium.App.Models.Interfaces.IRecentDatabase RecentDatabase => Resolve<Helium.App.Models.Interfaces.IRecentDatabase>();

        public Helium.App.Models.Interfaces.IPendingJobQueue PendingJobQueue => Resolve<Helium.App.Models.Interfaces.IPendingJobQueue>();

        public IUserManager UserManager => Resolve<IUserManager>();

        public IQueryEngine QueryEngine => Resolve<IQueryEngine>();

        public IPasswordProvider PasswordProvider => Resolve<IPasswordProvider>();

        public IServiceSettings ServiceSettings => Resolve<IServiceSettings>();

        public Helium.Dal.Core.Abstractions.Interfaces.ICreateDatabaseHelper CreateDatabaseHelper => Resolve<Helium.Dal.Core.Abstractions.Interfaces.ICreateDatabaseHelper>();

        public BrateRix.Abstractions.Interfaces.IPluginEngine PluginEngine => Resolve<BrateRix.Abstractions.Interfaces.IPluginEngine>();

        public Helium.Abstractions.Interfaces.TagToFilename.ITagToString TagToString => Resolve<Helium.Abstractions.Interfaces.TagToFilename.ITagToString>();

        public Helium.Abstractions.Interfaces.TagToFilename.ITagToFilename TagToFilename => Resolve<Helium.Abstractions.Interfaces.TagToFilename.ITagToFilename>();

        public IWordReplacerCapitalizerSettings WordReplacerCapitalizerSettings => Resolve<IWordReplacerCapitalizerSettings>();

        public NeonScripting.INeonRemoteCalls NeonRemoteCalls => Resolve<NeonScripting.INeonRemoteCalls>();

        public NeonScripting.INeonScriptHost NeonScriptHost => Resolve<NeonScripting.INeonScriptHost>();

        public Helium.App.Infrastructure.Interfaces.ISelectedFilesLocator SelectedFilesLocator => Resolve<Helium.App.Infrastructure.Interfaces.ISelectedFilesLocator>();

        public Helium.App.Dal.Interfaces.ICollectionVolumeCache CollectionVolumeCache => Resolve<Helium.App.Dal.Interfaces.ICollectionVolumeCache>();

        public Helium.App.Dal.Interfaces.IAlbumCollectionCache AlbumCollectionCache => Resolve<Helium.App.Dal.Interfaces.IAlbumCollectionCache>();

        public Helium.App.Dal.Interfaces.IAlbumCollectionMapCache AlbumCollectionMapCache => Resolve<Helium.App.Dal.Interfaces.IAlbumCollectionMapCache>();

        public Helium.Business.Interfaces.IGenreViewBusiness GenreViewBusiness => Resolve<Helium.Business.Interfaces.IGenreViewBusiness>();

        public Helium.Business.Interfaces.IStatisticsBusiness StatisticsBusiness => Resolve<Helium.Business.Interfaces.IStatisticsBusiness>();

        public Helium.Business.Interfaces.IAudioAnalysisBusiness AudioAnalysisBusiness => Resolve<Helium.Business.Interfaces.IAudioAnalysisBusiness>();

        public Helium.Business.Interfaces.IPlayQueueBusiness PlayQueueBusiness => Resolve<Helium.Business.Interfaces.IPlayQueueBusiness>();

        public Helium.Business.Interfaces.ITrackViewBusiness TrackViewBusiness => Resolve<Helium.Business.Interfaces.ITrackViewBusiness>();

        public Helium.Business.Interfaces.IAlbumViewBusiness AlbumViewBusiness => Resolve<Helium.Business.Interfaces.IAlbumViewBusiness>();

        /// <summary>
        /// The cache properties follow the same rule: their sharing across callers comes from the
        /// container registration alone.
        /// </summary>
        public Helium.App.Dal.Interfaces.IHeliumArtistCache ArtistCache => Resolve<Helium.App.Dal.Interfaces.IHeliumArtistCache>();

        public Helium.App.Dal.Interfaces.IHeliumAlbumArtistMapperCache AlbumArtistMapperCache => Resolve<Helium.App.Dal.Interfaces.IHeliumAlbumArtistMapperCache>();

        public Helium.App.Dal.Interfaces.IHeliumLabelCache LabelCache => Resolve<Helium.App.Dal.Interfaces.IHeliumLabelCache>();

        // The businesses the desktop's pages and dialogs call.
        public Helium.Business.Interfaces.IArtistViewBusiness ArtistViewBusiness => Resolve<Helium.Business.Interfaces.IArtistViewBusiness>();

        public Helium.Business.Interfaces.ILabelViewBusiness LabelViewBusiness => Resolve<Helium.Business.Interfaces.ILabelViewBusiness>();

        /// <summary>
        /// Resolution happens at read time, so a business whose own dependencies are unregistered
        /// fails here rather than at SetContainer.
        /// </summary>
        public Helium.Business.Interfaces.IAddToDbBusiness AddToDbBusiness => Resolve<Helium.Business.Interfaces.IAddToDbBusiness>();

        // part uca: the caches and label business the charts, grouped-artist tree and label tiles read.
        public Helium.App.Dal.Interfaces.IHeliumAlbumCache AlbumCache => Resolve<Helium.App.Dal.Interfaces.IHeliumAlbumCache>();

        public Helium.App.Dal.Interfaces.IHeliumTracksCache TracksCache => Resolve<Helium.App.Dal.Interfaces.IHeliumTracksCache>();

        public Helium.Business.Interfaces.IDuplicateFinderBusiness DuplicateFinderBusiness => Resolve<Helium.Business.Interfaces.IDuplicateFinderBusiness>();

        public Helium.App.PluginEngines.DownloadPlugins.Interfaces.IHeliumDownloadPluginEngine HeliumDownloadPluginEngine => Resolve<Helium.App.PluginEngines.DownloadPlugins.Interfaces.IHeliumDownloadPluginEngine>();

        public Helium.Business.Interfaces.IPlaylistBusiness PlaylistBusiness => Resolve<Helium.Business.Interfaces.IPlaylistBusiness>();

        public Helium.Business.Interfaces.IUpdateLibraryBusiness UpdateLibraryBusiness => Resolve<Helium.Business.Interfaces.IUpdateLibraryBusiness>();

        public Helium.App.Classes.IExternalApplicationsService ExternalApplicationsService => Resolve<Helium.App.Classes.IExternalApplicationsService>();

        /// <summary>
        /// Adding a service means registering it in the container and adding one more
        /// Resolve-backed property in this same form.
        /// </summary>
        public Helium.App.Infrastructure.Interfaces.INavigationService NavigationService => Resolve<Helium.App.Infrastructure.Interfaces.INavigationService>();
    }
}
