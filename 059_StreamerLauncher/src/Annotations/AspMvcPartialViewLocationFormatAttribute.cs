using System;

namespace Streamer.Launcher.Annotations;

/// <summary>
/// ASP.NET MVC attribute. Allows setting the search format for a partial view.
/// Use this when using custom areas that don't match the normal area declaration logic from the standard MVC template
///  with additional find partial view syntax.
/// </summary>
/// <remarks>
/// Format string should be one of the following values: <br/>
/// <br/> -&nbsp;'<c>~/Areas/Views/{1}/{0}.aspx</c>' <br/> -&nbsp;'<c>~/Areas/Views/{1}/{0}.ascx</c>' <br/>
/// <br/> -&nbsp;'<c>~/Areas/Views/Shared/{0}.aspx</c>' <br/> -&nbsp;'<c>~/Areas/Views/Shared/{0}.ascx</c>'
/// <br/> The first format parameter specifies <c>'controller'</c> value.
/// </remarks>
/// <example>
/// [AspMvcPartialViewLocationFormat("~/Views/{1}/{0}.cshtml"), AspMvcPartialViewLocationFormat("~/Views/{1}/{0}.vbhtml")]
/// public abstract class MyAreaRegistration : AreaRegistration {}
/// </example>
[AttributeUsage(AttributeTargets.Assembly, AllowMultiple = true)]
public sealed class AspMvcPartialViewLocationFormatAttribute : Attribute
{
    /// <summary>
    /// Several may be applied to the assembly. In each format, {0} is the partial view name and {1}
    /// the controller. For example, Menu and Home give "~/Views/Home/Menu.cshtml".
    /// </summary>
    public AspMvcPartialViewLocationFormatAttribute(string format)
    {
        Format = format;
    }

    public string Format { get; private set; }
}
