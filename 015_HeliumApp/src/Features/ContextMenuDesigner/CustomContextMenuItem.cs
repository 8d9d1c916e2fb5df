/*
 * Defines the saved form of a designed menu, a tree of items that each have a caption, a separator
 * flag, an action and children. It also defines the argument object that a built menu item carries
 * for its command.
 */
using Helium.App.Dal;
using Helium.App.Helpers;
using Helium.App.UserControls;
using Helium.Dal.Core;
using System;
using System.Collections.Generic;
using System.Text.Json;
using System.Text.Json.Serialization;

namespace Helium.App.Features.ContextMenuDesigner
{
    public class CustomContextMenuItem
    {
        public string Caption { get; set; }
        public bool IsSeparator { get; set; }

        /// <summary>
        /// Stored as the member's name, so reordering the enum leaves saved files loadable but
        /// renaming a member does not.
        /// </summary>
        [JsonConverter(typeof(JsonStringEnumConverter))]
        public CustomContextMenuItemAction MenuAction { get; set; }
        /// <summary>
        /// Starts empty, so an item whose JSON omits Children loads as a leaf.
        /// </summary>
        public List<CustomContextMenuItem> Children { get; set; } = new List<CustomContextMenuItem>();
    }

    // args
    public class MenuCommandArgs
    {
        public CustomContextMenuItemAction Action { get; set; }
        public object Value { get; set; }
        /// <summary>
        /// StampAlbumId overwrites this on every item of a menu, including items in submenus.
        /// </summary>
        public int AlbumId { get; set; }
    }
}
