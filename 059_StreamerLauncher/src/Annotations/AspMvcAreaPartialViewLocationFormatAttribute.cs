using System;

namespace Streamer.Launcher.Annotations;

/// <summary>
/// ASP.NET MVC attribute. Allows setting the search format for an area partial view.
/// Use this when using custom areas that don't match the normal area declaration logic from the standard MVC template
///  with the additional find partial view syntax.
/// </summary>
/// <remarks>
/// Format string should be one of the following values: <br/>
/// <br/> -&nbsp;'<c>~/Areas/{2}/Views/{1}/{0}.aspx</c>' <br/> -&nbsp;'<c>~/Areas/{2}/Views/{1}/{0}.ascx</c>'<br/>
/// <br/> -&nbsp;'<c>~/Areas/{2}/Views/Shared/{0}.aspx</c>'<br/> -&nbsp;'<c>~/Areas/{2}/Views/Shared/{0}.ascx</c>'
/// <br/>  The first format parameter specifies <c>'controller'</c> value, the second one specifies <c>'area'</c> value.
/// </remarks>
/// <example>
/// [AspMvcAreaPartialViewLocationFormat("~/Views/{1}/{0}.cshtml"), AspMvcAreaPartialViewLocationFormat("~/Views/{1}/{0}.vbhtml")]
/// public abstract class MyAreaRegistration : AreaRegistration {}
/// </example>
[AttributeUsage(AttributeTargets.Assembly, AllowMultiple = true)]
public sealed class AspMvcAreaPartialViewLocationFormatAttribute : Attribute
{
    /// <summary>
    /// Several may be applied to the assembly. In each format, {0} is the partial view name, {1}
    /// the controller and {2} the area. For example, Menu, Home and Admin give
    /// "~/Areas/Admin/Views/Home/Menu.ascx".
    /// </summary>
    public AspMvcAreaPartialViewLocationFormatAttribute(string format)
    {
        Format = format;
    }

    public string Format { get; private set; }
}
