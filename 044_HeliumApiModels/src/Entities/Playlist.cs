/*
 * Describes a playlist by id, name, shared flag and track count.
 */
using System.Diagnostics.CodeAnalysis;

namespace Helium.Api.Models.Entities;

public class Playlist
{
	public int Id { get; set; }
	public string Name { get; set; }
	public bool Shared { get; set; }
	public int NumberOfTracks { get; set; }

}
