/*
 * Asynchronously produces PluginAlbumInformation for the album described by a CdInfoOptions
 * argument.
 */
using System.Threading.Tasks;
using BrateRix.Abstractions.Entities;

namespace BrateRix.Abstractions.Interfaces
{
    public interface ICdInfo
    {
        Task<PluginAlbumInformation> GetCdInfo(CdInfoOptions options);
    }
}
