using System.Collections.Generic;
using Helium.App.Dal.Caches;
using Helium.App.Dal.Interfaces;
using Helium.App.Models.Types;

namespace Helium.Business.Caches
{
    /// <summary>
    /// The labels by id: the entries of the desktop's label cache (049), handed in through Cache.
    /// </summary>
    public static class LabelCache
    {
        public static IHeliumLabelCache Cache { get; set; } = new HeliumLabelCache();

        public static IDictionary<int, HeliumLabel> Labels => Cache.Data;
    }
}
