/*
 * Extension methods that turn album, artist and label entities into their view models with the
 * shared static mapper held by AutoMapperConfiguration. The list versions map every item at once
 * with ToList, so each returns a finished list that later changes to the source sequence do not
 * reach.
 */
using System.Collections.Generic;
using System.Linq;
using Helium.Api.Models.Entities;
using Helium.Api.Models.ViewModels;

namespace Helium.Api.Logic
{
    /// <summary>
    /// Entity to view model conversions through the API's AutoMapper profile.
    /// </summary>
    public static class ViewModelExtensions
    {
        public static IEnumerable<AlbumViewModel> ToViewModels(this IEnumerable<Album> albums)
        {
            return albums.Select(a => AutoMapperConfiguration.Mapper.Map<AlbumViewModel>(a)).ToList();
        }

        public static IEnumerable<ArtistViewModel> ToViewModels(this IEnumerable<Artist> artists)
        {
            return artists.Select(a => AutoMapperConfiguration.Mapper.Map<ArtistViewModel>(a)).ToList();
        }

        public static IEnumerable<LabelViewModel> ToViewModels(this IEnumerable<Label> labels)
        {
            return labels.Select(l => AutoMapperConfiguration.Mapper.Map<LabelViewModel>(l)).ToList();
        }

        public static LabelFullViewModel ToFullViewModel(this Label label)
        {
            return AutoMapperConfiguration.Mapper.Map<LabelFullViewModel>(label);
        }
    }
}
