using System;

namespace Streamer.Launcher.Annotations;

/// <summary>
/// ASP.NET MVC attribute. Indicates that a parameter is an MVC partial view.
/// Use this attribute for custom wrappers similar to
/// <c>System.Web.Mvc.Html.RenderPartialExtensions.RenderPartial(HtmlHelper, String)</c>.
/// </summary>
[AttributeUsage(AttributeTargets.Method | AttributeTargets.Parameter)]
public sealed class AspMvcPartialViewAttribute : Attribute { }
