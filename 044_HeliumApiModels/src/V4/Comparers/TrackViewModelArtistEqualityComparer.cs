/*
 * Track view models count as equal when their Artist strings match, ignoring case.
 */
using Helium.Api.Models.V4.ViewModels;
using System.Collections.Generic;
using System.Text;

namespace Helium.Api.Models.V4.Comparers;

public class TrackViewModelArtistEqualityComparer : IEqualityComparer<TrackViewModel>
{
	public bool Equals(TrackViewModel? x, TrackViewModel? y)
	{
		return x!.Artist.Equals(y!.Artist, System.StringComparison.OrdinalIgnoreCase);
	}

	public int GetHashCode(TrackViewModel obj)
	{
		// Sums the UTF-8 bytes of the upper-cased artist, so "abc" and "ABC" both hash to 198.
		byte[] bytes = Encoding.UTF8.GetBytes(obj.Artist.ToUpperInvariant());
		int hashCode = 0;

		foreach (byte b in bytes)
		{
			hashCode += b;
		}

		return hashCode;
	}
}
