/*
 * Serves artist lists and details from two sources: a per-user cached list of all artists, and id
 * lists or records fetched from the data layer on each call. GetAll narrows the cached list by
 * data-layer id sets before filtering and paging. Letter, relation and genre lists instead load
 * their artists by id. Results are wrapped either by All, one page holding everything, or by Page,
 * a window described by the pagination filter.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Helium.Abstractions.Types;
using Helium.Api.Logic.Cache;
using Helium.Api.Logic.Filters;
using Helium.Api.Models.Entities;
using Helium.Api.Models.Entities.Filters;
using Helium.Api.Models.Entities.Filters.Base;
using Helium.Api.Models.Entities.Request;
using Helium.Api.Models.Exceptions;
using Helium.Api.Models.Interfaces.Cache;
using Helium.Api.Models.Interfaces.Data;
using Helium.Api.Models.Interfaces.Services;
using Helium.Api.Models.ViewModels;
using Helium.Api.Models.ViewModels.Partials;
using Streamer.Models.Api;

namespace Helium.Api.Logic.Services;

/// <summary>
/// Artists as view models: the whole list is cached per user (ratings and favourites are per
/// user), lists by genre, letter, relation or search come from the data layer's id lists, and
/// changes go to the data layer and drop the cached list.
/// </summary>
public class ArtistService : IArtistService
{
    private readonly IArtistDataAccess _artistDataAccess;
    private readonly ICacheProvider _cacheProvider;
    private readonly IHeliumUser _heliumUser;

    public ArtistService(IArtistDataAccess artistDataAccess, ICacheProvider cacheProvider, IHeliumUser heliumUser)
    {
        _artistDataAccess = artistDataAccess;
        _cacheProvider = cacheProvider;
        _heliumUser = heliumUser;
    }

    /// <summary>
    /// There is one entry per user: user 7 uses "ARTISTS_7". Invalidation drops only the current
    /// user's entry, so other users' lists keep their data until CacheExpiry.
    /// </summary>
    private string CacheKey => "ARTISTS_" + _heliumUser.Id;

    /// <summary>
    /// All artists (or only album artists, or those of a genre) through the filter (favourite,
    /// minimum rating, with tracks, free text), by name, paged.
    /// </summary>
    public async Task<ArtistsViewModel> GetAll(ArtistFilter artistFilter)
    {
        // A null filter becomes a default one, so later steps need no null check.
        artistFilter ??= new ArtistFilter();
        IEnumerable<ArtistViewModel> artists = await GetAllCached();

        // Only true enables this step. Album artist ids come from the data layer on every call and
        // are put in a set for lookups.
        if (artistFilter.OnlyAlbumArtists == true)
        {
            var albumArtistIds = _artistDataAccess.GetAlbumArtists().Select(a => a.Id).ToHashSet();
            artists = artists.Where(a => albumArtistIds.Contains(a.Id));
        }

        // A GenreId of 0 or less means no genre restriction.
        if (artistFilter.GenreId > 0)
        {
            var genreArtistIds = _artistDataAccess.GetByGenre(artistFilter.GenreId).ToHashSet();
            artists = artists.Where(a => genreArtistIds.Contains(a.Id));
        }

        // Sorting by name comes after all filtering, so paging walks a fixed order.
        var filtered = new ArtistFilterMachine().Filter(artists, artistFilter).OrderBy(a => a.Name).ToList();
        return Page(filtered, artistFilter);
    }

    public ArtistViewModel Get(string name)
    {
        var artist = _artistDataAccess.Get(name);
        // A name with no match returns null, whereas Get(int) throws NotFoundException.
        return artist == null ? null : new[] { artist }.ToViewModels().First();
    }

    public async Task<ArtistViewModel> Get(int id)
    {
        return (await _artistDataAccess.GetByIdList(new[] { id })).ToViewModels().FirstOrDefault()
               ?? throw new NotFoundException($"Artist {id} was not found.");
    }

    public async Task<ArtistsViewModel> GetByGenre(int genreId, IPaginationFilter paginationFilter)
    {
        // Genre lists skip the cache: ids and artists are loaded from the data layer, then sorted
        // and paged.
        var artists = (await ByIdList(_artistDataAccess.GetByGenre(genreId))).OrderBy(a => a.Name).ToList();
        return Page(artists, paginationFilter);
    }

    public void SetFavourite(int id, bool isFavourite)
    {
        _artistDataAccess.SetFavourite(id, isFavourite);
        // Dropping the cache entry after the write makes the next cached read reload the changed
        // favourite.
        InvalidateCache();
    }

    public void UpdateArtist(int id, ArtistUpdateRequest request)
    {
        _artistDataAccess.UpdateArtistDetails(id, request);
        InvalidateCache();
    }

    public IEnumerable<string> GetCountries()
    {
        return _artistDataAccess.GetAllCountryNames();
    }

    public void UpdateArtistRelations(int id, ArtistRelationsUpdateRequest request)
    {
        // The cache is left as is here; GetArtistRelations and GetByRelation read relations from
        // the data layer.
        _artistDataAccess.UpdateArtistRelations(id, request);
    }

    public void InvalidateCache()
    {
        _cacheProvider.Invalidate(CacheKey);
    }

    public Task<IEnumerable<ArtistViewModel>> GetArtistRelations(int artistId)
    {
        return _artistDataAccess.GetArtistRelations(artistId);
    }

    public async Task<ArtistsViewModel> GetByRelation(ArtistRelationFilter artistRelationFilter)
    {
        // Relation, letter and album-artist letter lists return all matches unpaged, in the order
        // GetByIdList gives them.
        return All(await ByIdList(_artistDataAccess.GetByRelation(artistRelationFilter.ArtistId, artistRelationFilter.RelationType)));
    }

    public async Task<ArtistsViewModel> GetByLetter(string letter)
    {
        return All(await ByIdList(_artistDataAccess.GetByLetter(letter)));
    }

    /// <summary>
    /// The artist with its totals, discography, appearances and the kinds of relations it has.
    /// </summary>
    public async Task<ArtistDetailsViewModel> GetDetailsAsync(int id)
    {
        // A missing artist throws NotFoundException; missing relations become an empty list.
        var details = await _artistDataAccess.GetDetailsAsync(id) ?? throw new NotFoundException($"Artist {id} was not found.");
        var relations = (await _artistDataAccess.GetArtistRelations(id))?.ToList() ?? new List<ArtistViewModel>();

        // Relations are reduced to distinct kinds, each keyed by its enum name: relations of types
        // A, A and B give two items. The same list is built for both Artist.Relations and
        // Relations. IsArtist is true for any nonzero flag.
        return new ArtistDetailsViewModel
        {
            Artist = new ArtistViewModel
            {
                Id = details.Id,
                Name = details.ArtistName,
                Country = details.Country,
                IsArtist = details.IsArtist != 0,
                ArtistPicturePath = details.ArtistPicturePath,
                Rating = details.Rating,
                IsFavourite = details.IsFavourite,
                Formed = details.Formed,
                Disbanded = details.Disbanded,
                Biography = details.Biography,
                BornName = details.BornName,
                TotalItems = details.TotalItems,
                Relations = relations
                    .Select(r => (HeliumRelationTypes)r.RelationType)
                    .Distinct()
                    .Select(t => new RelationItem { RelationType = t, RelationNameKey = t.ToString() })
                    .ToList()
            },
            Discography = details.Discography.ToViewModels().ToList(),
            Appearances = details.Appearences.ToViewModels().ToList(),
            Relations = relations
                .Select(r => (HeliumRelationTypes)r.RelationType)
                .Distinct()
                .Select(t => new RelationItem { RelationType = t, RelationNameKey = t.ToString() })
                .ToList(),
            TotalTracks = details.TotalTracks,
            TotalLength = details.TotalLength,
            TotalGenres = details.TotalGenres,
            TotalPlays = details.TotalPlays,
            TotalConnections = details.TotalConnections
        };
    }

    public async Task<ArtistsViewModel> GetAlbumArtistsByLetter(string letter)
    {
        return All(await ByIdList(_artistDataAccess.GetAlbumArtistsIdListByLetter(letter)));
    }

    public Task<ArtistsViewModel> GetFavouriteArtists()
    {
        // Favourites come straight from the data layer, not the cache, sorted by name and returned
        // unpaged.
        return Task.FromResult(All(_artistDataAccess.GetFavouriteArtists().ToViewModels().OrderBy(a => a.Name).ToList()));
    }

    public async Task<ArtistsViewModel> GetBySearch(string expr)
    {
        // Search runs over the cached list with a case-insensitive current-culture match. A null
        // expression matches every named artist, and artists without a name never match.
        return All((await GetAllCached())
            .Where(a => a.Name != null && a.Name.Contains(expr ?? string.Empty, StringComparison.CurrentCultureIgnoreCase))
            .OrderBy(a => a.Name)
            .ToList());
    }

    public async Task<Artist> GetArtistById(int artistId)
    {
        // Returns the data entity rather than a view model, and null instead of throwing when the
        // id is unknown.
        return (await _artistDataAccess.GetByIdList(new[] { artistId })).FirstOrDefault();
    }

    public Task<int?> GetArtistIdByName(string name)
    {
        return Task.FromResult(_artistDataAccess.GetArtistIdByName(name));
    }

    private async Task<List<ArtistViewModel>> GetAllCached()
    {
        // The factory handed to the cache loads and converts all artists;
        // CacheProvider.CacheExpiry is the lifetime it is given.
        return await _cacheProvider.GetAsync(CacheKey, CacheProvider.CacheExpiry,
            async () => (await _artistDataAccess.GetAll()).ToViewModels().ToList());
    }

    private async Task<List<ArtistViewModel>> ByIdList(IEnumerable<int> ids)
    {
        return (await _artistDataAccess.GetByIdList(ids.ToList())).ToViewModels().ToList();
    }

    private static ArtistsViewModel All(List<ArtistViewModel> artists)
    {
        // One page holding everything: start 0, page size and total both equal the count, and
        // nothing is left.
        return new ArtistsViewModel
        {
            Artists = artists,
            Pagination = new Pagination { StartIndex = 0, PageSize = artists.Count, TotalItems = artists.Count, ItemsLeft = 0 }
        };
    }

    private static ArtistsViewModel Page(List<ArtistViewModel> artists, IPaginationFilter paginationFilter)
    {
        // With 25 artists, StartIndex 10 and PageSize 10, the page holds items 10 to 19 and
        // ItemsLeft is 25-10-10 = 5. StartIndex 20 gives 5 items and 0 left. A start past the end
        // gives an empty page, with ItemsLeft clamped to 0.
        var page = artists.Skip(paginationFilter.StartIndex).Take(paginationFilter.PageSize).ToList();
        return new ArtistsViewModel
        {
            Artists = page,
            Pagination = new Pagination
            {
                StartIndex = paginationFilter.StartIndex,
                PageSize = paginationFilter.PageSize,
                TotalItems = artists.Count,
                ItemsLeft = Math.Max(0, artists.Count - paginationFilter.StartIndex - page.Count)
            }
        };
    }
}
