using System.Threading;
using System.Threading.Tasks;
using BrateRix.Abstractions.Entities;

namespace BrateRix.Abstractions.Interfaces
{
    public interface IAlbumPicture
    {
        /// <summary>
        /// Images are reported through updateAction as they are found; the task itself returns
        /// nothing.
        /// </summary>
        Task GetAlbumPicture(PluginAlbum album, CancellationToken ct, System.Action<PluginImage> updateAction);
    }
}
