using System.Collections.Generic;

namespace Helium.App.Models.Types.DuplicateFinder
{
    /// <summary>
    /// One group of items the duplicate finder found alike (tracks, albums or artists), under the name shown for the group.
    /// </summary>
    public class MatchGroup
    {
        public string Name { get; set; } = string.Empty;
        public List<AbstractMatchItem> Items { get; set; } = new List<AbstractMatchItem>();
    }
}
