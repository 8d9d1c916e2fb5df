/*
 * Counts pictures in the picture folder, then moves them into album folders asynchronously.
 */
namespace Helium.Business.Interfaces;

public interface IAlbumPictureMoveBusiness
{
    int CountPicturesInPictureFolder();

    Task<AlbumPictureMoveResult> MovePicturesToAlbumFoldersAsync(IProgress<int> progress, CancellationToken token);
}
