/*
 * Takes a label object as the query and returns a PluginLabelInformation holding the data found.
 */
using System.Threading;
using System.Threading.Tasks;
using BrateRix.Abstractions.Entities;

namespace BrateRix.Abstractions.Interfaces
{
    public interface ILabelPlugin
    {
        Task<PluginLabelInformation> GetLabelData(PluginLabelInformation label, CancellationToken ct);
    }
}
