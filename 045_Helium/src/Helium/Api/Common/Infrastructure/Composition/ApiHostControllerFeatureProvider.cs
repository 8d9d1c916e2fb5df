using System.Text.RegularExpressions;
using Microsoft.AspNetCore.Mvc.ApplicationModels;
using Microsoft.AspNetCore.Mvc.ApplicationParts;
using Microsoft.AspNetCore.Mvc.Controllers;

namespace Helium.Api.Common.Infrastructure.Composition;

/// <summary>
/// Keeps <see cref="ApiHost"/> to the Helium.Api.Common controllers and the Streamer.Api controllers
/// (such as the track stream). Where both hold a route, the Helium.Api.Common action serves it and the
/// Streamer.Api action's route is dropped, so no route is ambiguous.
/// </summary>
public sealed class ApiHostControllerFeatureProvider : IApplicationFeatureProvider<ControllerFeature>, IApplicationModelConvention
{
    public const string ControllerNamespace = "Helium.Api.Common.Controllers";

    public void PopulateFeature(IEnumerable<ApplicationPart> parts, ControllerFeature feature)
    {
        foreach (var controller in feature.Controllers.Where(c => c.Namespace == null || !(c.Namespace.StartsWith(ControllerNamespace, StringComparison.Ordinal)
                     || c.Namespace.StartsWith(StreamerControllerFeatureProvider.ControllerNamespace, StringComparison.Ordinal))).ToList())
        {
            feature.Controllers.Remove(controller);
        }
    }

    public void Apply(ApplicationModel application)
    {
        bool IsCommon(ControllerModel c) => c.ControllerType.Namespace.StartsWith(ControllerNamespace, StringComparison.Ordinal);
        var commonRoutes = application.Controllers.Where(IsCommon)
            .SelectMany(c => c.Actions.SelectMany(a => a.Selectors.SelectMany(s => Routes(c, a, s)))).ToHashSet();
        foreach (var action in application.Controllers.Where(c => !IsCommon(c)).SelectMany(c => c.Actions).ToList())
        {
            foreach (var selector in action.Selectors.Where(s => Routes(action.Controller, action, s).Any(commonRoutes.Contains)).ToList())
                action.Selectors.Remove(selector);
            if (action.Selectors.Count == 0)
                action.Controller.Actions.Remove(action);
        }
    }

    /// <summary>The action's full route templates, lower case, with each parameter written as {}.</summary>
    private static IEnumerable<string> Routes(ControllerModel controller, ActionModel action, SelectorModel selector)
    {
        var tokens = new Dictionary<string, string> { ["controller"] = controller.ControllerName, ["action"] = action.ActionName };
        return controller.Selectors.DefaultIfEmpty(new SelectorModel())
            .Select(c => AttributeRouteModel.CombineAttributeRouteModel(c.AttributeRouteModel, selector.AttributeRouteModel)?.Template)
            .Where(t => t != null)
            .Select(t => Regex.Replace(AttributeRouteModel.ReplaceTokens(t, tokens).Trim('/').ToLowerInvariant(), @"\{[^}]*\}", "{}"));
    }
}
