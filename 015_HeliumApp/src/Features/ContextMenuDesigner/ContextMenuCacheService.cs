/*
 * Holds one shared RadContextMenu in a static property that any code can read or replace.
 */
using System.Runtime.CompilerServices;
using System.Windows.Controls;
using Telerik.Windows.Controls;

namespace Helium.App.Features.ContextMenuDesigner
{
    public static class ContextMenuCacheService
    {
        public static RadContextMenu TracksAlbumMenu { get; set; }
    }
}
