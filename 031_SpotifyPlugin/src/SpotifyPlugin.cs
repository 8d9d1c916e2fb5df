/*
 * Fetches artist and album art through the Spotify Web API wrapper: it searches up to 20 results,
 * picks the widest image among them, downloads it to a uniquely named .jpg in the plugin temp
 * folder and passes it to the update callback. Both lookups follow this same path and share no
 * state. Every exception, including cancellation, is swallowed, so the caller gets one callback or
 * none.
 */
using System;
using System.IO;
using System.Net;
using System.Threading;
using System.Threading.Tasks;
using BrateRix.Abstractions.Interfaces;
using BrateRix.Helpers;
using BrateRix.Abstractions.Entities;
using SpotifyWebAPI;

namespace SpotifyPlugin
{
	public class SpotifyPlugin : IPlugin, IArtistPicture, IAlbumPicture
	{
		#region Implementation of IPlugin

		public string Name { get { return "Spotify"; } }
		public string Version { get { return "1.0"; } }

		#endregion

		#region Implementation of IArtistPicture

		public async Task GetArtistPicture(PluginArtist artist, CancellationToken ct, Action<PluginImage> updateAction)
		{
			try
			{
				var res = await Artist.Search(artist.Name, "", "", "", "", 20, 0);
				// The token is checked only after the search returns, so the download below is not
				// interrupted by cancellation.
				ct.ThrowIfCancellationRequested();
				if (res.Items.Count > 0)
				{
					// Starting at -1 lets an image reported with width 0 still be chosen, and ties
					// keep the first image seen: for widths 640, 300 and 640, the first 640 wins.
					var maxW = -1;
					var maxH = 0;
					var url = string.Empty;
					foreach (var item in res.Items)
					{
						foreach (var image in item.Images)
						{
							if (image.Width > maxW)
							{
								maxW = image.Width;
								maxH = image.Height;
								url = image.Url;
							}
						}
					}
					var pluginImage = new PluginImage();
					// If no result has an image, url stays empty, no callback is made and the new
					// PluginImage is dropped.
					if (!string.IsNullOrEmpty(url))
					{
						var imageUrl = url;
						// Nothing here deletes the downloaded file.
						var uid = Guid.NewGuid().ToString();
						uid += ".jpg";
						var pFile = Path.Combine(PluginConstants.TempPath, uid);
						File.WriteAllBytes(pFile, new WebClient().DownloadData(imageUrl));
						pluginImage.Filename = pFile;
						pluginImage.FoundByPlugin = Name;
						// The pixel size is the one the search result gives for the chosen image
						// (reading it from the file took WPF imaging, which runs on Windows only).
						pluginImage.Width = maxW;
						pluginImage.Height = maxH;
						pluginImage.Id = artist.Id;
						updateAction.Invoke(pluginImage);
					}
				}
			}
			catch (Exception)
			{
			}
		}

		#endregion

		#region Implementation of IAlbumPicture

		public async Task GetAlbumPicture(PluginAlbum album, CancellationToken ct, Action<PluginImage> updateAction, string extraData)
		{
			try
			{
				// If the album, its name or its artist is null, the method returns without
				// searching or calling back.
				if (album != null && album.AlbumName != null && album.AlbumArtist != null)
				{
					var res = await Album.Search(album.AlbumName, album.AlbumArtist, "", "", "", "", 20, 0);
					ct.ThrowIfCancellationRequested();
					if (res.Items.Count > 0)
					{
						var maxW = -1;
						var maxH = 0;
						var url = string.Empty;
						foreach (var item in res.Items)
						{
							foreach (var image in item.Images)
							{
								if (image.Width > maxW)
								{
									maxW = image.Width;
									maxH = image.Height;
									url = image.Url;
								}
							}
						}
						var pluginImage = new PluginImage();
						if (!string.IsNullOrEmpty(url))
						{
							var imageUrl = url;
							var uid = Guid.NewGuid().ToString();
							uid += ".jpg";
							var pFile = Path.Combine(PluginConstants.TempPath, uid);
							File.WriteAllBytes(pFile, new WebClient().DownloadData(imageUrl));
							pluginImage.Filename = pFile;
							pluginImage.FoundByPlugin = Name;
							pluginImage.Width = maxW;
							pluginImage.Height = maxH;
							pluginImage.Id = album.Id;
							updateAction.Invoke(pluginImage);
						}
					}
				}
			}
			catch (Exception)
			{
			}
		}

		#endregion
	}
}
