using System;

namespace Streamer.Launcher.Annotations;

/// <summary>
/// ASP.NET MVC attribute. Allows setting the search format for an area master page.
/// Use this when using custom areas that don't match the normal area declaration logic from the standard MVC template
///  with the additional find master syntax.
/// </summary>
/// <remarks>
/// Format string should be one of the following values: <br/>
/// <br/> -&nbsp;'<c>~/Areas/{2}/Views/{1}/{0}.aspx</c>' <br/> -&nbsp;'<c>~/Areas/{2}/Views/{1}/{0}.ascx</c>'<br/>
/// <br/> -&nbsp;'<c>~/Areas/{2}/Views/Shared/{0}.aspx</c>'<br/> -&nbsp;'<c>~/Areas/{2}/Views/Shared/{0}.ascx</c>'
/// <br/> The first format parameter specifies <c>'controller'</c> value, the second one specifies <c>'area'</c> value.
/// </remarks>
/// <example>
/// [AspMvcAreaMasterLocationFormat("~/Views/{1}/{0}.cshtml"), AspMvcAreaMasterLocationFormat("~/Views/{1}/{0}.vbhtml")]
/// public abstract class MyAreaRegistration : AreaRegistration {}
/// </example>
[AttributeUsage(AttributeTargets.Assembly, AllowMultiple = true)]
public sealed class AspMvcAreaMasterLocationFormatAttribute : Attribute
{
    /// <summary>
    /// Several may be applied to the assembly. In each format, {0} is the master name, {1} the
    /// controller and {2} the area. For example, Site, Home and Admin give
    /// "~/Areas/Admin/Views/Home/Site.aspx".
    /// </summary>
    public AspMvcAreaMasterLocationFormatAttribute(string format)
    {
        Format = format;
    }

    public string Format { get; private set; }
}
