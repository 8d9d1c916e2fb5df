/*
 * Joins artist names with " & ". A lone artist's name is returned unchanged; for several, the
 * trailing separator is trimmed off.
 */
using SpotifyAPI.Web;
using System.Text;

namespace HeliumNet.App.Helpers;

public static class SpotifyHelpers
{
	public static string FlattenArtists(List<SimpleArtist> artists)
	{
		if (artists.Count == 1)
		{
			return artists.First().Name;
		}

		StringBuilder sb_au = new StringBuilder();
		foreach (SimpleArtist? artist in artists)
		{
			sb_au.Append(artist.Name);
			sb_au.Append(" & ");
		}

		return sb_au.ToString().Trim().Substring(0, sb_au.Length - 2)
			.TrimEnd();
	}
}
