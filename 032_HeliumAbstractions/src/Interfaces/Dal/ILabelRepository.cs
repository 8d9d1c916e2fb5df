/*
 * Looks up label ids by name with a cache that can be filled, extended and read without the
 * database. Labels can also be created, and orphan removal returns a list of ids.
 */
using System.Collections.Generic;

namespace Helium.Abstractions.Interfaces.Dal
{
    public interface ILabelRepository
    {
        void Populate();
        void AddToCache(string label, int id);
        int GetLabelId(string label);
        int GetLabelIdCacheOnly(string label);
        List<string> GetLabelList { get; }
        int CreateLabel(string label);
        List<int> RemoveOrphanedLabels();
    }
}
