/*
 * Declares explorer queries: node data as MusicExplorerResult lists, node track ids fetched
 * asynchronously, and a method that maps one string to another.
 */
using Helium.App.Models.SqlResult;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace Helium.Dal.Interfaces
{
    public interface IMusicExplorerDal
    {
        List<MusicExplorerResult> GetNodeData(string sql, bool forceAvoidDuplicates = false);
        Task<List<int>> GetNodeTrackData(string sql);
        string GenerateFrom(string getSql);
    }
}
