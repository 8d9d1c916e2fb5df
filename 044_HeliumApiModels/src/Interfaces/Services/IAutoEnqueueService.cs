using Helium.Api.Models.Entities.Request;
using Helium.Api.Models.ViewModels;

namespace Helium.Api.Models.Interfaces.Services;

/// <summary>
/// Adds tracks to the play queue until it reaches the size asked for in the request.
/// </summary>
public interface IAutoEnqueueService
{
    /// <summary>
    ///     Enqueues tracks to top up the play queue to the requested target.
    ///     Returns the newly added tracks.
    /// </summary>
    Task<IEnumerable<TrackViewModel>> TopUpQueue(TopUpQueueRequest request);
}
