/*
 * Holds a list of items and names it by their count, e.g. "3 tracks".
 */
using System.Collections.Generic;

namespace Helium.App.Helpers
{
    public class DropHolderHelper
    {
        public List<object> Items { get; set; }
        public string Name => $"{Items.Count} tracks";
    }
}
