using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using BrateRix.Abstractions.Entities;
using Helium.App.Infrastructure.Bootstrapper;
using Helium.App.PluginEngines.DownloadPlugins.Interfaces;
using Helium.Models;

namespace Helium.App.Helpers;

/// <summary>
/// Downloads through the enabled download plug-ins (the picture editor's Download button).
/// </summary>
public static class PluginHelper
{
    /// <summary>
    /// Asks the album picture plug-ins in turn; the first picture found is returned, null when none finds one.
    /// </summary>
    public static async Task<PluginImage> DownloadAlbumPictureAsync(HeliumAlbum album)
    {
        var engine = ServiceLocator.Instance.Resolve<IHeliumDownloadPluginEngine>();
        var request = new PluginAlbum { AlbumArtist = album.AlbumArtist, AlbumName = album.AlbumName };
        PluginImage found = null;
        foreach (var plugin in engine.AllAlbumPicturePlugins.ToList())
        {
            await plugin.DownloadAlbumPicture(request, CancellationToken.None, image => found ??= image, string.Empty);
            if (found != null)
            {
                return found;
            }
        }

        return null;
    }

    /// <summary>
    /// Asks the artist picture plug-ins in turn (by the artist's name and its Discogs id for the search); the
    /// first picture found is returned, null when none finds one.
    /// </summary>
    public static async Task<PluginImage> DownloadArtistPictureAsync(Helium.App.Models.Types.HeliumArtist artist)
    {
        var engine = ServiceLocator.Instance.Resolve<IHeliumDownloadPluginEngine>();
        var request = new PluginArtist { Name = artist.ArtistName, DiscogsArtistId = artist.ArtistIdSearch };
        PluginImage found = null;
        foreach (var plugin in engine.AllArtistPicturePlugins.ToList())
        {
            await plugin.DownloadArtistPicture(request, CancellationToken.None, image => found ??= image);
            if (found != null)
            {
                return found;
            }
        }

        return null;
    }

    private static readonly HttpClient DownloadClient = new();

    /// <summary>
    /// A picture found on the web (http/https) is downloaded to a temporary file, whose name is
    /// returned; a local file name is returned as it is.
    /// </summary>
    public static string DownloadImageIfNeeded(string picture)
    {
        if (string.IsNullOrEmpty(picture)
            || !(picture.StartsWith("http://", System.StringComparison.OrdinalIgnoreCase)
                 || picture.StartsWith("https://", System.StringComparison.OrdinalIgnoreCase)))
        {
            return picture;
        }

        var extension = Path.GetExtension(new System.Uri(picture).AbsolutePath);
        var file = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName() + (string.IsNullOrEmpty(extension) ? ".jpg" : extension));
        File.WriteAllBytes(file, DownloadClient.GetByteArrayAsync(picture).GetAwaiter().GetResult());
        return file;
    }
}
