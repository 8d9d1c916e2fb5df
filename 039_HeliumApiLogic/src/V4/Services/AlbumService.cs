/*
 * Builds album view models for many kinds of lookup, through three routes. Lookups by collection,
 * artist, appearance, similarity and id list read prepared view models from the albums cache;
 * label, letter, favourite, search, added-date, added and played period, artist or title letter,
 * and temperature lookups load Album entities from data access and order them newest release year
 * first; genre, year, series, release type, similar and the main Get route their lists through
 * FilterList, which sorts, filters and pages them. SetFavourite and InvalidateCache clear the
 * whole albums cache, so cached lists are rebuilt after a favourite changes.
 */
#nullable enable
using Helium.Api.Logic.Filters;
using Helium.Api.Models.V4;
using Helium.Api.Models.Entities;
using Helium.Api.Models.Entities.Filters;
using Helium.Api.Models.Interfaces.Cache;
using Helium.Api.Models.Interfaces.Data;
using Helium.Api.Models.Interfaces.Services;
using Helium.Api.Models.Types;
using Helium.Api.Models.ViewModels;
using System.Collections.Generic;
using System.Linq;

namespace Helium.Api.Logic.V4.Services
{
    public class AlbumService(
        IAlbumDataAccess albumDataAccess,
        ITrackService trackService,
        IAlbumsCache albumsCache,
        ReleaseTypeViewModel releaseTypeViewModel)
        : IAlbumService
    {
        private readonly IAlbumDataAccess _albumDataAccess = albumDataAccess;
        private readonly ITrackService _trackService = trackService;
        private readonly IAlbumsCache _albumsCache = albumsCache;
        /// <summary>
        /// One instance is refilled and returned by every GetReleaseTypes call, so all callers
        /// share the same object.
        /// </summary>
        private readonly ReleaseTypeViewModel _releaseTypeViewModel = releaseTypeViewModel;

        public async Task<AlbumsViewModel> Get(AlbumFilter albumFilter)
        {
            (IEnumerable<AlbumViewModel> Albums, int Count) result;

            // With a collection id only that collection's cached albums are used, otherwise the
            // whole cache; the count in the tuple is ignored because FilterList recounts after
            // filtering.
            if (albumFilter.AlbumCollectionId.HasValue)
            {
                ICollection<int> ids = await _albumDataAccess.GetIdListByAlbumCollection(albumFilter.AlbumCollectionId.Value);
                result = (await _albumsCache.GetByIdList(ids)).ToValueTuple();
            }
            else
            {
                result = (await _albumsCache.GetAll()).ToValueTuple();
            }

            return FilterList(albumFilter, result.Albums);
        }

        public async Task<AlbumsViewModel> GetByArtist(int artistId)
        {
            var albumsViewModel = new AlbumsViewModel();

            ICollection<int> releaseIds = await _albumDataAccess.GetReleasesByArtistId(artistId);
            // Releases credited to the artist and those where they are album artist are merged:
            // ids {4, 7} and {7, 9} give {4, 7, 9}. The result is neither filtered nor paged.
            ICollection<int> albumArtistIds = await _albumDataAccess.GetAlbumArtistReleaseByArtistId(artistId);

            (IEnumerable<AlbumViewModel>? albumsByArtist, int _) = await _albumsCache.GetByIdList(
                releaseIds.Union(albumArtistIds)
                    .Distinct()
                    .ToList()
            );

            albumsViewModel.Albums = albumsByArtist;

            return albumsViewModel;
        }

        public async Task<AlbumsViewModel> GetAppearancesByArtist(int artistId)
        {
            var albumsViewModel = new AlbumsViewModel();

            ICollection<int> ids = await _albumDataAccess.GetAppearancesByArtistId(artistId);
            (IEnumerable<AlbumViewModel>? albums, int _) = await _albumsCache.GetByIdList(ids);
            albumsViewModel.Albums = albums;

            return albumsViewModel;
        }

        public async Task<SimilarAlbumsViewModel> GetSimilar(int albumId, AlbumFilter albumFilter)
        {
            // If no similar ids exist the cache is skipped and an empty model is used, but the
            // source album is still loaded below.
            List<int> similarIdList = _albumDataAccess.GetSimilar(albumId).ToList();

            AlbumsViewModel albumsViewModel;

            if (similarIdList.Count > 0)
            {
                (IEnumerable<AlbumViewModel> albums, int _) = await _albumsCache.GetByIdList(similarIdList);
                albumsViewModel = FilterList(albumFilter, albums);
            }
            else
            {
                albumsViewModel = new AlbumsViewModel();
            }

            var similarAlbumsViewModel = new SimilarAlbumsViewModel(albumsViewModel)
            {
                SourceAlbum = await GetById(albumId)
            };

            return similarAlbumsViewModel;
        }

        public async Task<AlbumsViewModel> GetReleasesByArtistName(string artistName)
        {
            var albumsViewModel = new AlbumsViewModel();

            IEnumerable<Album> releaseListByArtist = await _albumDataAccess.GetReleasesByArtistName(artistName);
            // Unlike the id-list lookups, this result is not reordered; it keeps the order the
            // data access returns.
            albumsViewModel.Albums = releaseListByArtist.ToViewModels();

            return albumsViewModel;
        }

        public async Task SetFavourite(int id, bool isFavourite)
        {
            await _albumDataAccess.SetFavourite(id, isFavourite);
            // The whole albums cache is dropped, not just this album, so the next cached read
            // rebuilds it.
            _albumsCache.Invalidate();
        }

        public async Task<AlbumsViewModel> GetByGenre(int id, AlbumFilter albumFilter)
        {
            // The genre id list goes to GetByIdListAsync even when empty, unlike the label and
            // letter lookups, which skip the call.
            IEnumerable<int> albumIdList = await _albumDataAccess.GetByGenre(id);
            IEnumerable<Album> albumList = await _albumDataAccess.GetByIdListAsync(albumIdList);
            return FilterList(albumFilter, albumList.ToViewModels());
        }

        public async Task<AlbumsViewModel> GetByLabel(int labelId)
        {
            var albumsViewModel = new AlbumsViewModel();
            ICollection<int> albumIdList = await _albumDataAccess.GetIdListByLabel(labelId);

            if (albumIdList.Count > 0)
            {
                IEnumerable<Album> albumList = await _albumDataAccess.GetByIdListAsync(albumIdList);
                // Sorted newest release year first, with no filter or paging; an empty id list
                // leaves Albums at the view model's default.
                albumsViewModel.Albums = albumList.OrderByDescending(x => x.ReleaseYear).ToViewModels();
            }

            return albumsViewModel;
        }

        public async Task<AlbumsViewModel> GetByLetter(string letter)
        {
            var albumsViewModel = new AlbumsViewModel();
            ICollection<int> albumIdList = await _albumDataAccess.GetIdListByLetter(letter);

            if (albumIdList.Count > 0)
            {
                IEnumerable<Album> albumList = await _albumDataAccess.GetByIdListAsync(albumIdList);
                albumsViewModel.Albums = albumList.OrderByDescending(x => x.ReleaseYear).ToViewModels();
            }

            return albumsViewModel;
        }

        public async Task<AlbumsViewModel> GetByFavourite()
        {
            var albumsViewModel = new AlbumsViewModel();
            ICollection<int> albumIdList = await _albumDataAccess.GetIdListByFavourite();

            if (albumIdList.Count > 0)
            {
                IEnumerable<Album> albumList = await _albumDataAccess.GetByIdListAsync(albumIdList);
                albumsViewModel.Albums = albumList.OrderByDescending(x => x.ReleaseYear).ToViewModels();
            }

            return albumsViewModel;
        }

        public async Task<AlbumsViewModel> GetByCollection(int collectionId)
        {
            var albumsViewModel = new AlbumsViewModel();
            ICollection<int> albumIdList = await _albumDataAccess.GetIdListByAlbumCollection(collectionId);

            if (albumIdList.Count > 0)
            {
                IEnumerable<Album> albumList = await _albumDataAccess.GetByIdListAsync(albumIdList);
                albumsViewModel.Albums = albumList.OrderByDescending(x => x.ReleaseYear).ToViewModels();
            }

            return albumsViewModel;
        }

        public async Task<AlbumsViewModel> GetAlbumsByAddedDate(string date)
        {
            var albumsViewModel = new AlbumsViewModel();
            ICollection<int> albumIdList = await _albumDataAccess.GetAlbumsByAddedDate(date);

            if (albumIdList.Count > 0)
            {
                IEnumerable<Album> albumList = await _albumDataAccess.GetByIdListAsync(albumIdList);
                albumsViewModel.Albums = albumList.OrderByDescending(x => x.ReleaseYear).ToViewModels();
            }

            return albumsViewModel;
        }

        public async Task<AlbumsViewModel> GetByYear(int year, AlbumFilter albumFilter)
        {
            IEnumerable<int> albumIdList = await _albumDataAccess.GetByYear(year);
            IEnumerable<Album> albumList = await _albumDataAccess.GetByIdListAsync(albumIdList);
            return FilterList(albumFilter, albumList.ToViewModels());
        }

        public async Task<AlbumViewModel> GetById(int id)
        {
            // Tracks are read from the track service on every call and set on the view model the
            // cache returns.
            AlbumViewModel albumViewModel = await _albumsCache.Get(id);
            albumViewModel.Tracks = _trackService.GetByAlbum(id);

            return albumViewModel;
        }

        public async Task<ReleaseTypeViewModel> GetReleaseTypes()
        {
            IEnumerable<ReleaseType> rtList = await _albumDataAccess.GetReleaseTypes();
            // The shared view model is refilled here before it is returned.
            _releaseTypeViewModel.PopulateFromReleaseTypeList(rtList);

            return _releaseTypeViewModel;
        }

        public async Task<IEnumerable<int>> GetReleaseYears()
        {
            return await _albumDataAccess.GetReleaseYears();
        }

        public async Task<AlbumsViewModel> GetBySearch(string expr)
        {
            var albumsViewModel = new AlbumsViewModel();
            // The expression is wrapped in percent signs, so "blue" reaches data access as
            // "%blue%".
            ICollection<int> albumIdList = await _albumDataAccess.GetIdListBySearch("%" + expr + "%");

            if (albumIdList.Count > 0)
            {
                IEnumerable<Album> albumList = await _albumDataAccess.GetByIdListAsync(albumIdList);
                albumsViewModel.Albums = albumList.OrderByDescending(x => x.ReleaseYear).ToViewModels();
            }

            return albumsViewModel;
        }

        /// <summary>
        /// Albums keep the order the cache returns them in, with no filter or paging.
        /// </summary>
        public async Task<AlbumsViewModel> GetByIdList(IEnumerable<int> ids)
        {
            (IEnumerable<AlbumViewModel> albums, int _) = await _albumsCache.GetByIdList(ids.ToList());
            return new AlbumsViewModel { Albums = albums };
        }

        public async Task<AlbumsViewModel> GetBySeries(string series, AlbumFilter albumFilter)
        {
            IEnumerable<int> albumIdList = await _albumDataAccess.GetBySeries(series);
            IEnumerable<Album> albumList = await _albumDataAccess.GetByIdListAsync(albumIdList);
            return FilterList(albumFilter, albumList.ToViewModels());
        }

        public async Task<AlbumsViewModel> GetByReleaseType(int releaseType, AlbumFilter albumFilter)
        {
            IEnumerable<int> albumIdList = await _albumDataAccess.GetByReleaseType(releaseType);
            IEnumerable<Album> albumList = await _albumDataAccess.GetByIdListAsync(albumIdList);
            return FilterList(albumFilter, albumList.ToViewModels());
        }

        public async Task<AlbumsViewModel> GetAlbumsByAddedYear(int year)
        {
            // The added, played, letter and temperature lookups all share ByIdList for loading and
            // ordering.
            return await ByIdList(await _albumDataAccess.GetAlbumsByAddedYear(year));
        }

        public async Task<AlbumsViewModel> GetAlbumsByAddedYearMonth(int year, int month)
        {
            return await ByIdList(await _albumDataAccess.GetAlbumsByAddedYearMonth(year, month));
        }

        public async Task<AlbumsViewModel> GetAlbumsByArtistLetter(string letter)
        {
            return await ByIdList(await _albumDataAccess.GetAlbumsByArtistLetter(letter));
        }

        public async Task<AlbumsViewModel> GetAlbumsByTitleLetter(string letter)
        {
            return await ByIdList(await _albumDataAccess.GetAlbumsByTitleLetter(letter));
        }

        public async Task<AlbumsViewModel> GetAlbumsByPlayedYear(int year)
        {
            return await ByIdList(await _albumDataAccess.GetAlbumsByPlayedYear(year));
        }

        public async Task<AlbumsViewModel> GetAlbumsByPlayedYearMonth(int year, int month)
        {
            return await ByIdList(await _albumDataAccess.GetAlbumsByPlayedYearMonth(year, month));
        }

        public async Task<AlbumsViewModel> GetAlbumsByTemperature(int temperature)
        {
            return await ByIdList(await _albumDataAccess.GetAlbumsByTemperature(temperature));
        }

        /// <summary>
        /// Like the label and letter lookups: newest release year first, no paging.
        /// </summary>
        private async Task<AlbumsViewModel> ByIdList(ICollection<int> albumIdList)
        {
            var albumsViewModel = new AlbumsViewModel();

            // An empty id list skips the data access call altogether.
            if (albumIdList.Count > 0)
            {
                IEnumerable<Album> albumList = await _albumDataAccess.GetByIdListAsync(albumIdList);
                albumsViewModel.Albums = albumList.OrderByDescending(x => x.ReleaseYear).ToViewModels();
            }

            return albumsViewModel;
        }

        private static AlbumsViewModel FilterList(AlbumFilter albumFilter, IEnumerable<AlbumViewModel> albumViewModelList)
        {
            var albumsViewModel = new AlbumsViewModel
            {
                Albums = albumViewModelList
            };

            // A new filter machine is created on each call.
            var albumFilterMachine = new AlbumFilterMachine();

            // Sorting runs before filtering; with no default case, any other sort field leaves the
            // input order as it was.
            switch (albumFilter.SortField)
            {
                case AlbumSortField.Album:
                    albumsViewModel.Albums = albumFilter.SortOrder == SortOrder.Ascending
                        ? albumsViewModel.Albums.OrderBy(a => a.Name)
                        : albumsViewModel.Albums.OrderByDescending(a => a.Name);
                    break;
                case AlbumSortField.Artist:
                    albumsViewModel.Albums = albumFilter.SortOrder == SortOrder.Ascending
                        ? albumsViewModel.Albums.OrderBy(a => a.AlbumArtist)
                        : albumsViewModel.Albums.OrderByDescending(a => a.AlbumArtist);
                    break;
                case AlbumSortField.Year:
                    albumsViewModel.Albums = albumFilter.SortOrder == SortOrder.Ascending
                        ? albumsViewModel.Albums.OrderBy(a => a.ReleaseYear)
                        : albumsViewModel.Albums.OrderByDescending(a => a.ReleaseYear);
                    break;
                case AlbumSortField.AddedDate:
                    albumsViewModel.Albums = albumFilter.SortOrder == SortOrder.Ascending
                        ? albumsViewModel.Albums.OrderBy(a => a.AddedDate)
                        : albumsViewModel.Albums.OrderByDescending(a => a.AddedDate);

                    break;
            }

            // From here Albums is a deferred query; each Count() below and every later enumeration
            // re-runs the sort and filter.
            albumsViewModel.Albums = albumFilterMachine.Filter(albumsViewModel.Albums, albumFilter);

            // Counted after filtering but before paging, so TotalItems is the full number of
            // matches.
            int albumCount = albumsViewModel.Albums.Count();

            if (albumFilter.StartIndex > 0)
            {
                albumsViewModel.Albums = albumsViewModel.Albums.Skip(albumFilter.StartIndex);
            }

            int itemsAfterSkip = albumsViewModel.Albums.Count();
            // ItemsLeft counts what remains after this page. With 50 matches, StartIndex 0 and
            // PageSize 20: 50 after the skip, 30 left, 20 taken.
            albumsViewModel.Pagination.ItemsLeft = itemsAfterSkip - albumFilter.PageSize > 0
                ? itemsAfterSkip - albumFilter.PageSize
                : 0;

            var pagedList = albumsViewModel.Albums.Take(albumFilter.PageSize);
            albumsViewModel.Albums = pagedList;

            // The next start index is always StartIndex + PageSize, even past the end: StartIndex
            // 40, PageSize 20 and 50 matches give 10 items, ItemsLeft 0 and StartIndex 60.
            albumsViewModel.Pagination.StartIndex = albumFilter.StartIndex + albumFilter.PageSize;
            albumsViewModel.Pagination.PageSize = albumFilter.PageSize;
            albumsViewModel.Pagination.TotalItems = albumCount;

            return albumsViewModel;
        }

        public void InvalidateCache(int albumId)
        {
            // albumId is not used; the whole albums cache is cleared.
            _albumsCache.Invalidate();
        }
    }
}
