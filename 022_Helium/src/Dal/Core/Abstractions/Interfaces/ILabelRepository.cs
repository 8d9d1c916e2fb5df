/*
 * Caches record labels against ids, like the genre cache but with async-only population and no
 * cache-only lookup. RemoveOrphanedLabels returns a list of ints.
 */
namespace Helium.Dal.Core.Abstractions.Interfaces;

using System.Collections.Generic;
using System.Data;
using System.Threading.Tasks;

public interface ILabelRepository
{
    bool IsPopulated {get;}
    Task PopulateAsync();
    void AddToCache(string label, int id);
    int GetLabelId(string label, IDbConnection con);
    List<string> GetLabelList { get; }
    int CreateLabel(string label, IDbConnection con);
    void CreateLabelEx(string label, IDbConnection con, IDbTransaction trans);
    Task CreateLabelExAsync(string label, IConnection con, IDbTransaction trans);
    List<int> RemoveOrphanedLabels();
}
