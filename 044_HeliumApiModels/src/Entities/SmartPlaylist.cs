/*
 * A smart playlist's id, name and its tracks as TrackViewModels.
 */
using Helium.Api.Models.ViewModels;

namespace Helium.Api.Models.Entities;

public class SmartPlaylist
{
	public int Id { get; set; }
	public string Name { get; set; }
	public IEnumerable<TrackViewModel> Tracks { get; set; }
}
