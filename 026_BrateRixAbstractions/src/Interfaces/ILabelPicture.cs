/*
 * Label images reach the caller one at a time through updateAction; the task itself carries no
 * value.
 */
using System.Threading;
using System.Threading.Tasks;
using BrateRix.Abstractions.Entities;

namespace BrateRix.Abstractions.Interfaces
{
    public interface ILabelPicture
    {
        Task GetLabelPicture(PluginLabelInformation label, CancellationToken ct, System.Action<PluginImage> updateAction);
    }
}
