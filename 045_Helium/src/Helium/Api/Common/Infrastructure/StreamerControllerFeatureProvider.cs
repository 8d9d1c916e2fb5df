using Microsoft.AspNetCore.Mvc.ApplicationParts;
using Microsoft.AspNetCore.Mvc.Controllers;

namespace Helium.Api.Common.Infrastructure;

/// <summary>
/// Keeps the Remote.Api host (Startup) to the Streamer.Api controllers. The Helium.Api.Common
/// controllers claim the same routes and are served by ApiHost only.
/// </summary>
public sealed class StreamerControllerFeatureProvider : IApplicationFeatureProvider<ControllerFeature>
{
    public const string ControllerNamespace = "Streamer.Api.Controllers";

    public void PopulateFeature(IEnumerable<ApplicationPart> parts, ControllerFeature feature)
    {
        foreach (var controller in feature.Controllers.Where(c => c.Namespace == null || !c.Namespace.StartsWith(ControllerNamespace, StringComparison.Ordinal)).ToList())
        {
            feature.Controllers.Remove(controller);
        }
    }
}
