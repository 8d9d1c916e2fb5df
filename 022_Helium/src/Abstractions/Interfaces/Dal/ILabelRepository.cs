/*
 * Contract for a label lookup that keeps a name-to-id cache. It mirrors the genre repository,
 * except that removing orphaned labels returns the removed ids as a list.
 */
using System.Collections.Generic;
using System.Data;

namespace Helium.Abstractions.Interfaces.Dal
{
    public interface ILabelRepository
    {
        void Populate();
        void AddToCache(string label, int id);
        int GetLabelId(string label, IDbConnection con);
        int GetLabelIdCacheOnly(string label);
        List<string> GetLabelList { get; }
        int CreateLabel(string label, IDbConnection con);
        void CreateLabelEx(string label, IDbConnection con, IDbTransaction trans);
        List<int> RemoveOrphanedLabels();
    }
}
