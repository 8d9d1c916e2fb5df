/*
 * A playlist's id and name, with its tracks as TrackViewModel items.
 */
using System.Collections.Generic;

namespace Helium.Api.Models.V4.ViewModels
{
    public class PlaylistViewModel
    {
        public int Id { get; set; }

        public string Name { get; set; }

        public IEnumerable<TrackViewModel> Tracks { get; set; }
    }
}
