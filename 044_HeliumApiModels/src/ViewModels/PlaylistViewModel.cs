/*
 * A playlist's id and name with the track views it contains.
 */
using System.Collections.Generic;

namespace Helium.Api.Models.ViewModels
{
    public class PlaylistViewModel
    {
        public int Id { get; set; }
        public string Name { get; set; }
        public IEnumerable<TrackViewModel> Tracks { get; set; }
    }
}
