/*
 * Defines the label id and name pair that the label repository holds in its in-memory list.
 */
using System.Data.Common;
using Helium.Abstractions;
using Helium.Abstractions.Interfaces.Dal;
using Helium.Dal.Core.Repositories.Base;
using Helium.Dal.Core.Sql;

namespace Helium.Dal.Core.Repositories
{
    public class LabelCacheItem
    {
        public int LabelId { get; set; }
        public string Label { get; set; }
    }

}
