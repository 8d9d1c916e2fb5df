/*
 * Lists three album modes with None first, so an unset field reads None.
 */
namespace Helium.App.ViewModels;

public enum AlbumVmMode
{
	None,
	Albums,
	SimilarAlbums
}
