/*
 * One async lookup from a source album to a result album that may be null.
 */
using Helium.App.Features.ReRipper.Models;

namespace Helium.App.Features.ReRipper;

public interface IReRipperAlbumFinder
{
    Task<ReRipperAlbum?> FindAlbumAsync(ReRipperAlbum sourceAlbum);
}
