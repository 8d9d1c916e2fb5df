/*
 * Searches Spotify for tracks matching a query and exposes up to 50 results as SearchMatches.
 * VerifySpotifyCredentials has to run first, because Search builds its client from the token it
 * stores.
 */
using Helium.App.Classes;
using Helium.App.Helpers;
using Helium.App.Types;
using SpotifyAPI.Web;
using System.Collections.ObjectModel;
using Telerik.Windows.Controls;
using HeliumNet.App.Helpers;

namespace Helium.App.ViewModels
{
	public class SpotifySearchViewModel : ViewModelBase
	{
		string _accessToken = string.Empty;

		private string _query;
		private ObservableCollection<SpotifySearchMatch> _searchMatches;

		public string Query
		{
			get => _query;
			set
			{
				_query = value;
				OnPropertyChanged(nameof(Query));
			}
		}

		public ObservableCollection<SpotifySearchMatch> SearchMatches
		{
			get => _searchMatches;
			set
			{
				_searchMatches = value;
				OnPropertyChanged(nameof(SearchMatches));
			}
		}

		/// <summary>
		/// Returns true when a token is held; if the auth helper invokes the callback, it copies
		/// SpotifyAuth.FetchedToken.
		/// </summary>
		public async Task<bool> VerifySpotifyCredentials()
		{
			var spotifyCreds = await SpotifyAuth.VerifyAndGetCredentials(() =>
			{
				_accessToken = SpotifyAuth.FetchedToken;
			});

			_accessToken = spotifyCreds.Item2;

			return !string.IsNullOrEmpty(_accessToken);
		}

		/// <summary>
		/// Each result keeps its Spotify id, flattened artists, album name and duration in whole
		/// seconds. When the response has no track items, SearchMatches is left unchanged;
		/// otherwise it is replaced by a new collection.
		/// </summary>
		public async Task Search(string query)
		{
			var spotify = new SpotifyClient(_accessToken);
			var tmp = new List<SpotifySearchMatch>();

			var request = new SearchRequest(SearchRequest.Types.Track, query)
			{
				Limit = 50
			};
			var searchResult = await spotify.Search.Item(request);

			if (searchResult.Tracks.Items == null)
			{
				return;
			}

			foreach (var track in searchResult.Tracks.Items)
			{
				tmp.Add(new SpotifySearchMatch
				{
					Id = track.Id,
					Artist = SpotifyHelpers.FlattenArtists(track.Artists),
					Title = track.Name,
					Duration = track.DurationMs / 1000,
					Album = track.Album.Name
				});
			}

			var res = new ObservableCollection<SpotifySearchMatch>();
			foreach (var track in tmp)
			{
				res.Add(track);
			}
			SearchMatches = res;
		}
	}
}
