using Microsoft.AspNetCore.Mvc.ApplicationParts;
using Microsoft.AspNetCore.Mvc.Controllers;

namespace Helium.Api.Common.Infrastructure.Composition;

/// <summary>
/// Keeps <see cref="ApiHost"/> to the Helium.Api.Common controllers. The Streamer.Api controllers
/// claim the same routes and are served by the Remote.Api host (Startup) only; this keeps them out
/// wherever their assembly is also found as an application part.
/// </summary>
public sealed class ApiHostControllerFeatureProvider : IApplicationFeatureProvider<ControllerFeature>
{
    public const string ControllerNamespace = "Helium.Api.Common.Controllers";

    public void PopulateFeature(IEnumerable<ApplicationPart> parts, ControllerFeature feature)
    {
        foreach (var controller in feature.Controllers.Where(c => c.Namespace == null || !c.Namespace.StartsWith(ControllerNamespace, StringComparison.Ordinal)).ToList())
        {
            feature.Controllers.Remove(controller);
        }
    }
}
