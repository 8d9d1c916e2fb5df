/*
 * Loads one top list at a time. PopulateAsync opens a repository on the library connection, asks
 * the statistics business for the list of the given type, and copies its rows into the matching
 * collection, which stays the same object for the life of the view model. For the two artist lists
 * it then rebuilds ArtistPictureItems from the artist cache, so the picture strip follows
 * whichever artist list was loaded last. BrowseArtistCommand opens the main window's artist
 * details for an artist id.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using Helium.App.Helpers;
using Helium.App.Infrastructure.Bootstrapper;
using Helium.App.Infrastructure.Commands;
using Helium.App.Models;
using Helium.App.Models.Types;
using Helium.App.Types;
using Helium.Abstractions.Interfaces;
using Helium.Core.Utils;
using Helium.Dal.Core;
using Helium.Dal.Core.Repositories.Base;
using Telerik.Windows.Controls;

namespace Helium.App.ViewModels
{
    /// <summary>
    /// The top lists (top genres, artists, years, labels, countries; most played genres, artists, years): the list the
    /// page shows is read through the statistics business and filled into its collection in place, so a list bound
    /// before the read shows the rows when they arrive. An artist row opens the artist's details.
    /// </summary>
    public class TopStatisticsVm : ViewModelBase
    {
        public TopStatisticsVm()
        {
            BrowseArtistCommand = new RelayCommand(ExecuteBrowseArtist);
        }

        public ObservableCollection<TopGenreStatisticsItem> TopGenreStatisticsItems { get; } = new();
        public ObservableCollection<TopArtistsStatisticsItem> TopArtistStatisticsItems { get; } = new();
        public ObservableCollection<TopYearStatisticsItem> TopYearStatisticsItems { get; } = new();
        public ObservableCollection<TopLabelStatisticsItem> TopLabelsStatisticsItems { get; } = new();
        public ObservableCollection<TopCountryStatisticsItem> TopCountriesStatisticsItems { get; } = new();
        public ObservableCollection<TopGenreStatisticsItem> MostPlayedGenreStatisticsItems { get; } = new();
        public ObservableCollection<TopArtistsStatisticsItem> MostPlayedArtistStatisticsItems { get; } = new();
        public ObservableCollection<TopYearStatisticsItem> MostPlayedYearStatisticsItems { get; } = new();

        /// <summary>
        /// The pictures of the listed artists (top and most played artists) that have one, in list order.
        /// </summary>
        public ObservableCollection<StatisticsPictureItem> ArtistPictureItems { get; } = new();

        /// <summary>Parameter: the artist id.</summary>
        public RelayCommand BrowseArtistCommand { get; }

        /// <summary>
        /// Fire-and-forget form of PopulateAsync for callers that cannot await it.
        /// </summary>
        public async void Populate(TopStatisticsTypes type)
        {
            await PopulateAsync(type);
        }

        public async Task PopulateAsync(TopStatisticsTypes type)
        {
            var business = ServiceLocator.Instance.StatisticsBusiness;
            var connectionProps = ServiceLocator.Instance.Resolve<IConnectionProps>();
            // The repository lives only for this call and is disposed once the chosen list has
            // been read.
            using var rep = new RepositoryBase(
                new Connection(ServiceLocator.Instance.ConnectionData, connectionProps), ServiceLocator.Instance.Log,
                HeliumGlobal.Instance, connectionProps, ServiceLocator.Instance.Resolve<IFromGenerator>());
            // Only the collection for the requested type is touched; a type with no case here
            // changes nothing.
            switch (type)
            {
                case TopStatisticsTypes.Genres:
                    Fill(TopGenreStatisticsItems, await business.TopGenreStatisticsItemsAsync(rep));
                    break;
                case TopStatisticsTypes.Artists:
                    Fill(TopArtistStatisticsItems, await business.TopArtistsStatisticsItemsAsync(rep));
                    // The pictures are rebuilt right after the rows, from those same rows, so they
                    // match the list just shown.
                    FillArtistPictures(TopArtistStatisticsItems);
                    break;
                case TopStatisticsTypes.Years:
                    Fill(TopYearStatisticsItems, await business.TopYearStatisticsItemAsync(rep));
                    break;
                case TopStatisticsTypes.Labels:
                    Fill(TopLabelsStatisticsItems, await business.TopLabelsStatisticsItemAsync(rep));
                    break;
                case TopStatisticsTypes.Countries:
                    Fill(TopCountriesStatisticsItems, await business.TopCountryStatisticsItemAsync(rep));
                    break;
                case TopStatisticsTypes.MostPlayedGenres:
                    Fill(MostPlayedGenreStatisticsItems, await business.MostPlayedGenreStatisticsItemsAsync(rep));
                    break;
                case TopStatisticsTypes.MostPlayedArtists:
                    Fill(MostPlayedArtistStatisticsItems, await business.MostPlayedArtistsStatisticsItemsAsync(rep));
                    FillArtistPictures(MostPlayedArtistStatisticsItems);
                    break;
                case TopStatisticsTypes.MostPlayedYears:
                    Fill(MostPlayedYearStatisticsItems, await business.MostPlayedYearStatisticsItemAsync(rep));
                    break;
            }
        }

        /// <summary>
        /// Clears and refills the existing collection instead of replacing it, so bindings made
        /// earlier keep working; an empty result leaves the collection empty.
        /// </summary>
        private static void Fill<T>(ObservableCollection<T> target, IEnumerable<T> items)
        {
            target.Clear();
            foreach (var item in items)
                target.Add(item);
        }

        private void FillArtistPictures(IEnumerable<TopArtistsStatisticsItem> items)
        {
            var cache = ServiceLocator.Instance.ArtistCache;
            // Each artist id is resolved in the artist cache. Unknown ids and artists without a
            // picture path are skipped, so ten listed artists of whom three lack pictures give
            // seven picture items, in list order.
            Fill(ArtistPictureItems, items
                .Select(x => cache.GetById(x.ArtistId))
                .Where(a => a != null && !string.IsNullOrEmpty(a.ArtistPicturePath))
                .Select(a => new StatisticsPictureItem { Id = a.ArtistId, Name = a.ArtistName, PicturePath = a.ArtistPicturePath }));
        }

        private void ExecuteBrowseArtist(object parameter)
        {
            // Any parameter that is not an int id is ignored; the true argument is passed on to
            // ShowArtistDetails as given.
            if (parameter is int artistId)
                GeneralAppHelpers.GetMainWindow.ShowArtistDetails(artistId, true);
        }
    }
}
