/*
 * Exposes a CancellationToken that long-running work can check for cancellation.
 */
using System.Threading;

namespace Helium.Abstractions.Interfaces
{
    public interface ICancellation
    {
        CancellationToken GetCancellationToken { get; }
    }
}
