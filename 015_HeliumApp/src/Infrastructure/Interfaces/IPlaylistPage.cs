/*
 * Exposes the page's current selection as an untyped object.
 */
namespace Helium.App.Infrastructure.Interfaces;

public interface IPlaylistPage
{
    object SelectedItem { get; }
}
