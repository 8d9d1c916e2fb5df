/*
 * Contract for a playlist view exposing its currently selected item.
 */
namespace Helium.App.Views
{
    public interface IPlaylistPage
    {
        object SelectedItem { get; }
    }
}
