/*
 * Two modes; AdvancedSearch is 0 and so the default, SmartPlaylist is 1.
 */
namespace Helium.App.Dialogs;

public enum AdvancedSearchMode
{
    AdvancedSearch,

    SmartPlaylist
}
