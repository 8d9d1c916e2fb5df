/*
 * Exposes a CancellationToken to callers through a read-only property.
 */
using System.Threading;

namespace Helium.Abstractions.Interfaces
{
    public interface ICancellation
    {
        CancellationToken GetCancellationToken { get; }
    }
}
