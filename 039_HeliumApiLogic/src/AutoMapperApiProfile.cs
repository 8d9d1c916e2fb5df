/*
 * Registers AutoMapper mappings from entity types to view models, with one custom step for track
 * tempo.
 */
using AutoMapper;
using Helium.Api.Models.Entities;
using Helium.Api.Models.ViewModels;

namespace Helium.Api.Logic
{
    public class AutoMapperApiProfile : Profile
    {
        public AutoMapperApiProfile()
        {
            CreateMap<Album, AlbumViewModel>();

            CreateMap<Track, TrackViewModel>()
                .AfterMap((track, trackViewModel) =>
                {
                    // Runs after member mapping, overwriting Bpm: 128 becomes "128", while 1 or
                    // below becomes empty.
                    trackViewModel.Bpm = track.Bpm > 1 ? track.Bpm.ToString() : "";
                });
            // TrackEntry has no such after-step, so its Bpm maps by convention only.
            CreateMap<TrackEntry, TrackViewModel>();
            CreateMap<Artist, ArtistViewModel>();

            CreateMap<Label, LabelViewModel>();
            CreateMap<Label, LabelFullViewModel>();
        }
    }
}
