using System.Threading;
using System.Threading.Tasks;
using BrateRix.Abstractions.Entities;

namespace BrateRix.Abstractions.Interfaces
{
    public interface IAlbumPicture
    {
        /// <summary>
        /// Images are reported through updateAction as they are found; the task itself returns
        /// nothing. extraData is passed through from the host as is; a plug-in may ignore it.
        /// </summary>
        Task GetAlbumPicture(PluginAlbum album, CancellationToken ct, System.Action<PluginImage> updateAction, string extraData);
    }
}
