/*
 * Lists three artist detail modes; None is zero, so an unset value is None.
 */
namespace Helium.App.ViewModels;

public enum ArtistDetailViewMode
{
    None,
    Discography,
    Appearances
}
