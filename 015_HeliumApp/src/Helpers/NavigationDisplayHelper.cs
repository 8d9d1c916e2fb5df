/*
 * Builds a short display label for a navigation target: the page type picks a prefix, and the
 * arguments' numeric id or string supplies the name after it. Ids are turned into names through
 * the album, artist, label and track lookups on the service locator. When no name is found, the
 * label falls back to the bare prefix. Page types without a case of their own fall back to a fixed
 * friendly name or the enum member name.
 */
using Helium.Abstractions.Types;
using Helium.App.Infrastructure.Bootstrapper;
using Helium.App.Models;
using Helium.App.Models.Types;
using Helium.Models;

namespace Helium.App.Helpers
{
	public static class NavigationDisplayHelper
	{
		public static string GetDisplayLabel(NavigationArguments args)
		{
			switch (args.NavigationPageType)
			{
				case NavPageType.AlbumDetails:
				case NavPageType.AlbumInsights:
					// Data holds the album id here; an id the cache doesn't know yields null, so
					// the label is just "Album".
					return FormatLabel("Album", ResolveAlbumName(args.Data));

				case NavPageType.ArtistDetails:
				case NavPageType.ArtistInsights:
					return FormatLabel("Artist", ResolveArtistName(args));

				case NavPageType.LabelDetails:
					return FormatLabel("Label", ResolveLabelName(args.Data));

				case NavPageType.TrackInsights:
					return FormatLabel("Track", ResolveTrackTitle(args.Data));

				case NavPageType.SearchResult:
					return string.IsNullOrWhiteSpace(args.StringData)
						? "Search"
						: FormatLabel("Search", args.StringData);

				// With no genre name the label is the plural "Genres", not the bare "Genre" that
				// FormatLabel would give.
				case NavPageType.GenreInsights:
					return string.IsNullOrWhiteSpace(args.StringData)
						? "Genres"
						: FormatLabel("Genre", args.StringData);

				// Only a positive Data counts as a year, e.g. 1999 gives "Year · 1999", while 0
				// gives "Years".
				case NavPageType.YearInsights:
					return args.Data > 0
						? FormatLabel("Year", args.Data.ToString())
						: "Years";

				case NavPageType.PlayedThisDay:
					// The date is written with the current culture's long date pattern.
					return args.Date.HasValue
						? FormatLabel("Played", args.Date.Value.ToLongDateString())
						: "Played This Day";

				case NavPageType.MyComputer:
					return string.IsNullOrWhiteSpace(args.StringData)
						? "My Computer"
						: FormatLabel("My Computer", args.StringData);

				case NavPageType.CountryInsight:
					return string.IsNullOrWhiteSpace(args.StringData)
						? "Country"
						: FormatLabel("Country", args.StringData);

				case NavPageType.MusicExplorer:
					return string.IsNullOrWhiteSpace(args.StringData)
						? "Music Explorer"
						: FormatLabel("Explorer", args.StringData);

				default:
					return FriendlyPageName(args.NavigationPageType);
			}
		}

		/// <summary>
		/// For example, ("Artist", "Foo") gives "Artist · Foo", and a null, empty or whitespace
		/// name gives just "Artist".
		/// </summary>
		private static string FormatLabel(string prefix, string name)
		{
			return string.IsNullOrWhiteSpace(name)
				? prefix
				: $"{prefix} · {name}";
		}

		private static string ResolveAlbumName(int albumId)
		{
			HeliumAlbum holder = ServiceLocator.Instance.AlbumViewBusiness.AlbumFromCache(albumId);

			return holder?.AggregatedAlbumName;
		}

		private static string ResolveArtistName(NavigationArguments args)
		{
			// An artist name passed in the arguments wins, so the cache lookup by id only runs
			// without one.
			if (!string.IsNullOrWhiteSpace(args.Artist))
				return args.Artist;

			HeliumArtist holder = ServiceLocator.Instance.ArtistViewBusiness.GetArtistByIdFromCache(args.Data);

			return holder?.ArtistName;
		}

		private static string ResolveLabelName(int labelId)
		{
			HeliumLabel holder = ServiceLocator.Instance.LabelViewBusiness.LabelFromCache(labelId);

			return holder?.LabelName;
		}

		private static string ResolveTrackTitle(int trackId)
		{
			HeliumTrack track = ServiceLocator.Instance.TrackViewBusiness.GetTrackById(trackId);

			return track?.Title;
		}

		/// <summary>
		/// Any type not listed here shows its raw enum member name.
		/// </summary>
		private static string FriendlyPageName(NavPageType pageType)
		{
			switch (pageType)
			{
				case NavPageType.Albums: return "Albums";
				case NavPageType.Artists: return "Artists";
				case NavPageType.Labels: return "Labels";
				case NavPageType.Tracks: return "Tracks";
				case NavPageType.Playlists: return "Playlists";
				case NavPageType.PlayQueue: return "Play Queue";
				case NavPageType.Statistics: return "Statistics";
				case NavPageType.TopStatistics: return "Top Statistics";
				case NavPageType.AlbumInsights: return "Album Insights";
				case NavPageType.ArtistInsights: return "Artist Insights";
				case NavPageType.LabelInsights: return "Label Insights";
				case NavPageType.GenreInsights: return "Genre Insights";
				case NavPageType.YearInsights: return "Year Insights";
				case NavPageType.TrackInsights: return "Track Insights";
				case NavPageType.CountryInsights: return "Country Insights";
				case NavPageType.Visualizations: return "Visualizations";
				case NavPageType.MusicExplorer: return "Music Explorer";
				default: return pageType.ToString();
			}
		}
	}
}
