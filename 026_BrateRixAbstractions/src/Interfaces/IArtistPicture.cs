/*
 * Artist images reach the caller through updateAction; the returned task carries no value.
 */
using System.Threading;
using System.Threading.Tasks;
using BrateRix.Abstractions.Entities;

namespace BrateRix.Abstractions.Interfaces
{
    public interface IArtistPicture
    {
        Task GetArtistPicture(PluginArtist artist, CancellationToken ct, System.Action<PluginImage> updateAction);
    }
}
