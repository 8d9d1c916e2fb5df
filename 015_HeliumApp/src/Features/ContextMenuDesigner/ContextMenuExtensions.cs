using System.Text.Json.Serialization;
using System.Windows;
using System.Windows.Controls;
using Telerik.Windows.Controls;

namespace Helium.App.Features.ContextMenuDesigner
{
    /// <summary>
    /// Extension helpers over Telerik context menus: locating entries by their Tag and stamping the
    /// current album onto each entry's arguments.
    /// </summary>
    public static class ContextMenuExtensions
    {
        /// <summary>
        /// Call before the menu opens so every entry's arguments carry the album it was opened for;
        /// entries without MenuCommandArgs are left untouched.
        /// </summary>
        public static void StampAlbumId(this RadContextMenu menu, int albumId)
        {
            StampAlbumIdOnItems(menu.Items, albumId);
        }

        /// <summary>
        /// Walks the whole tree depth-first; items that are not RadMenuItem, such as separators,
        /// are skipped along with anything nested under them.
        /// </summary>
        private static void StampAlbumIdOnItems(ItemCollection items, int albumId)
        {
            foreach (var item in items)
            {
                if (item is RadMenuItem menuItem)
                {
                    // Only MenuCommandArgs instances are changed in place, so any handler holding
                    // the same args object sees the new id.
                    if (menuItem.CommandParameter is MenuCommandArgs args)
                        args.AlbumId = albumId;

                    if (menuItem.Items.Count > 0)
                        StampAlbumIdOnItems(menuItem.Items, albumId); // recurse into submenus
                }
            }
        }

        /// <summary>
        /// Recursively searches a context menu's items for a <see cref="RadMenuItem"/> whose
        /// <see cref="FrameworkElement.Tag"/> matches the specified value.
        /// </summary>
        /// <param name="items">The collection of menu items to search.</param>
        /// <param name="targetTag">The tag value to match against.</param>
        /// <returns>The first matching <see cref="RadMenuItem"/>, or <c>null</c> if no match is found.</returns>
        public static RadMenuItem FindMenuItemByTag(this ItemCollection items, string targetTag)
        {
            foreach (var item in items)
            {
                if (item is RadMenuItem menuItem)
                {
                    // A string tag only matches a string tag; an enum-valued Tag never matches
                    // here even if its name is equal.
                    if (menuItem.Tag is string tag && tag == targetTag)
                        return menuItem;

                    // Depth-first, pre-order: a parent is tested before its children, and an
                    // earlier sibling's subtree wins over later siblings.
                    if (menuItem.Items.Count > 0)
                    {
                        var result = FindMenuItemByTag(menuItem.Items, targetTag);
                        if (result != null)
                            return result;
                    }
                }
            }

            return null;
        }

        /// <summary>
        /// Recursively searches a context menu's items for a <see cref="RadMenuItem"/> whose
        /// <see cref="FrameworkElement.Tag"/> matches the specified <see cref="CustomContextMenuItemAction"/>.
        /// </summary>
        /// <param name="items">The collection of menu items to search.</param>
        /// <param name="targetTag">The action enum value to match against.</param>
        /// <returns>The first matching <see cref="RadMenuItem"/>, or <c>null</c> if no match is found.</returns>
        public static RadMenuItem FindMenuItemByTag(this ItemCollection items, CustomContextMenuItemAction targetTag)
        {
            foreach (var item in items)
            {
                if (item is RadMenuItem menuItem)
                {
                    // Pattern match on the enum type, so string tags are ignored by this overload.
                    if (menuItem.Tag is CustomContextMenuItemAction tag && tag == targetTag)
                        return menuItem;

                    if (menuItem.Items.Count > 0)
                    {
                        var result = FindMenuItemByTag(menuItem.Items, targetTag);
                        if (result != null)
                            return result;
                    }
                }
            }

            return null;
        }

        /// <summary>
        /// The translated text of a key, such as an action's enum name.
        /// </summary>
        public static string GetString(this string key) => Helium.App.Helpers.TranslationHelper.GetString(key);
    }
}
