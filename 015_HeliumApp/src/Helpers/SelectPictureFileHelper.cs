using System.Data;
using Helium.Abstractions.Interfaces.Helpers;
using Helium.App.Infrastructure.Bootstrapper;
using Helium.App.Infrastructure.Events;
using Helium.Models;

namespace Helium.App.Helpers;

/// <summary>
/// The picture file picker the edit windows' Browse buttons open.
/// </summary>
public static class SelectPictureFileHelper
{
    /// <summary>
    /// Returns the picture chosen, starting in initialDirectory; empty when the user cancels.
    /// </summary>
    public static string SelectFile(string initialDirectory)
    {
        GeneralToolHelpers.OpenFileDialogNew(out var result, initialDirectory, string.Empty,
            "Pictures|*.jpg;*.jpeg;*.png;*.bmp;*.gif|All files|*.*");
        return result;
    }

    /// <summary>
    /// Makes pictureFile the album's picture: copied to the album folder or album image folder ("Album artist -
    /// Album", replacing an older copy), stored in the library (on the caller's connection and transaction when
    /// it hands them in), cached as the album's thumbnail and set on the cached album; the album's views are told.
    /// </summary>
    public static void UpdateAlbumPicture(HeliumAlbum album, string pictureFile, IDbConnection con, IDbTransaction trans)
    {
        if (album == null || string.IsNullOrEmpty(pictureFile))
        {
            return;
        }

        // Callers hand in downloaded or pasted temp files and delete them afterwards, so the album keeps a copy.
        pictureFile = ServiceLocator.Instance.Resolve<Helium.Abstractions.Interfaces.IPictureManager>().CopyAlbumPicture(pictureFile, album.AlbumPath, album, false, true);
        if (string.IsNullOrEmpty(pictureFile))
        {
            return;
        }

        ServiceLocator.Instance.Resolve<Helium.App.Dal.Interfaces.IAlbumViewDal>().UpdateAlbumPicturePath(album.AlbumId, pictureFile, con, trans);
        ServiceLocator.Instance.Resolve<IPictureCache>().CreateImageCache(pictureFile, album.AlbumId, ImageCacheType.Album);
        album.AlbumPicturePath = pictureFile;
        ServiceLocator.Instance.EventAggregator.Publish(new AlbumPictureChangedEvent { AlbumId = album.AlbumId });
    }

    /// <summary>
    /// Copies the picture to the artist image folder, stores its path and caches it as the artist's thumbnail
    /// (art_id.jpg, which the artists read back on a later start show); the artist shows it at once. Returns the
    /// stored path.
    /// </summary>
    public static string UpdateArtistPicture(Helium.App.Models.Types.HeliumArtist artist, string pictureFile)
    {
        if (artist == null || string.IsNullOrEmpty(pictureFile))
        {
            return string.Empty;
        }

        var newPath = ServiceLocator.Instance.Resolve<Helium.Abstractions.Interfaces.IPictureManager>().CopyArtistPicture(pictureFile, artist.ArtistName);
        ServiceLocator.Instance.Resolve<Helium.App.Dal.Interfaces.IArtistViewDal>().UpdateArtistPicturePath(artist.ArtistId, newPath);
        ServiceLocator.Instance.Resolve<IPictureCache>().CreateImageCache(newPath, artist.ArtistId, ImageCacheType.Artist);
        artist.ArtistPicturePath = newPath;
        artist.ArtistImage = newPath;
        return newPath;
    }

    /// <summary>
    /// The album keeps no picture (the file stays on disk); the album's views are told.
    /// </summary>
    public static void RemoveAlbumPicture(HeliumAlbum album)
    {
        ServiceLocator.Instance.Resolve<Helium.App.Dal.Interfaces.IAlbumViewDal>().UpdateAlbumPicturePath(album.AlbumId, string.Empty);
        album.AlbumPicturePath = string.Empty;
        ServiceLocator.Instance.EventAggregator.Publish(new AlbumPictureChangedEvent { AlbumId = album.AlbumId });
        ServiceLocator.Instance.EventAggregator.Publish(new AlbumPictureClearedEvent { AlbumId = album.AlbumId });
    }

    /// <summary>
    /// The artist keeps no picture (the file stays on disk). Returns the stored path, empty.
    /// </summary>
    public static string RemoveArtistPicture(Helium.App.Models.Types.HeliumArtist artist)
    {
        ServiceLocator.Instance.Resolve<Helium.App.Dal.Interfaces.IArtistViewDal>().UpdateArtistPicturePath(artist.ArtistId, string.Empty);
        artist.ArtistPicturePath = string.Empty;
        return string.Empty;
    }

    /// <summary>
    /// Makes pictureFile the label's picture in the library. Returns the stored path.
    /// </summary>
    public static async Task<string> UpdateLabelPictureAsync(Helium.App.Models.Types.HeliumLabel label, string pictureFile)
    {
        if (label == null || string.IsNullOrEmpty(pictureFile))
        {
            return string.Empty;
        }

        await ServiceLocator.Instance.Resolve<Helium.App.Dal.Interfaces.ILabelViewDal>().UpdateLabelPicturePathAsync(label.LabelId, pictureFile);
        label.LabelPicturePath = pictureFile;
        return pictureFile;
    }

    /// <summary>
    /// The label keeps no picture (the file stays on disk). Returns the stored path, empty.
    /// </summary>
    public static async Task<string> RemoveLabelPictureAsync(Helium.App.Models.Types.HeliumLabel label)
    {
        await ServiceLocator.Instance.Resolve<Helium.App.Dal.Interfaces.ILabelViewDal>().UpdateLabelPicturePathAsync(label.LabelId, string.Empty);
        label.LabelPicturePath = string.Empty;
        return string.Empty;
    }
}
