using System.Data;
using Helium.Abstractions.Interfaces;
using Helium.App.Dal.Interfaces;
using Helium.App.Infrastructure.Bootstrapper;
using Helium.App.Models.Types;
using Helium.Abstractions.Interfaces.Helpers;
using Helium.App.Infrastructure.Bootstrapper;
using Helium.App.Infrastructure.Events;
using Helium.Models;

namespace Helium.App.Helpers;

/// <summary>
/// The picture file picker the edit windows' Browse buttons open, and the saving of a chosen
/// picture as an album's or artist's picture (copied where the library keeps pictures, the path
/// stored in the library).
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
    /// Copies the picture to the album's place and stores its path; on the caller's connection and
    /// transaction when given. Returns the stored path.
    /// </summary>
    public static string UpdateAlbumPicture(HeliumAlbum album, string pictureFile, IDbConnection con, IDbTransaction trans)
    {
        if (album == null || string.IsNullOrEmpty(pictureFile))
        {
            return string.Empty;
        }

        var newPath = ServiceLocator.Instance.Resolve<IPictureManager>().CopyAlbumPicture(pictureFile, album.AlbumPath, album, false, true);
        ServiceLocator.Instance.Resolve<IAlbumViewDal>().UpdateAlbumPicturePath(album.AlbumId, newPath, con, trans);
        ServiceLocator.Instance.Resolve<IPictureCache>().CreateImageCache(newPath, album.AlbumId, ImageCacheType.Album);
        album.AlbumPicturePath = newPath;
        ServiceLocator.Instance.EventAggregator.Publish(new AlbumPictureChangedEvent { AlbumId = album.AlbumId });
        return newPath;
    }

    /// <summary>
    /// The album keeps no picture; the file stays on disk.
    /// </summary>
    public static string RemoveAlbumPicture(HeliumAlbum album)
    {
        ServiceLocator.Instance.Resolve<IAlbumViewDal>().UpdateAlbumPicturePath(album.AlbumId, string.Empty);
        album.AlbumPicturePath = string.Empty;
        return string.Empty;
    }

    /// <summary>
    /// Copies the picture to the artist image folder and stores its path. Returns the stored path.
    /// </summary>
    public static string UpdateArtistPicture(HeliumArtist artist, string pictureFile)
    {
        if (artist == null || string.IsNullOrEmpty(pictureFile))
        {
            return string.Empty;
        }

        var newPath = ServiceLocator.Instance.Resolve<IPictureManager>().CopyArtistPicture(pictureFile, artist.ArtistName);
        ServiceLocator.Instance.Resolve<IArtistViewDal>().UpdateArtistPicturePath(artist.ArtistId, newPath);
        artist.ArtistPicturePath = newPath;
        return newPath;
    }

    /// <summary>
    /// The artist keeps no picture; the file stays on disk.
    /// </summary>
    public static string RemoveArtistPicture(HeliumArtist artist)
    {
        ServiceLocator.Instance.Resolve<IArtistViewDal>().UpdateArtistPicturePath(artist.ArtistId, string.Empty);
        artist.ArtistPicturePath = string.Empty;
        return string.Empty;
    }
}
