using System.Threading;
using Helium.Abstractions.Interfaces;

namespace Helium.Api.Logic.Helpers;

/// <summary>
/// The scan's ICancellation over the token the caller of ScanAndAddFiles passes.
/// </summary>
public class Cancellation : ICancellation
{
    public Cancellation(CancellationToken cancellationToken)
    {
        GetCancellationToken = cancellationToken;
    }

    public CancellationToken GetCancellationToken { get; }
}
