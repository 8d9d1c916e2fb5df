using System;

namespace Streamer.Launcher.Annotations;

/// <summary>
/// ASP.NET MVC attribute. Allows setting the search format for a view.
/// Use this when using custom areas that don't match the normal area declaration logic from the standard MVC template
///  with additional syntax that you want to mention.
/// </summary>
/// <remarks>
/// Format string should be one of the following values: <br/>
/// <br/> -&nbsp;'<c>~/Areas/Views/{1}/{0}.aspx</c>' <br/> -&nbsp;'<c>~/Areas/Views/{1}/{0}.ascx</c>' <br/>
/// <br/> -&nbsp;'<c>~/Areas/Views/Shared/{0}.aspx</c>' <br/> -&nbsp;'<c>~/Areas/Views/Shared/{0}.ascx</c>'
/// <br/> The first format parameter specifies <c>'controller'</c> value.
/// </remarks>
/// <example>
/// [AspMvcViewLocationFormat("~/Views/{1}/{0}.cshtml"), AspMvcViewLocationFormat("~/Views/{1}/{0}.vbhtml")]
/// public abstract class MyAreaRegistration : AreaRegistration {}
/// </example>
[AttributeUsage(AttributeTargets.Assembly, AllowMultiple = true)]
public sealed class AspMvcViewLocationFormatAttribute : Attribute
{
    /// <summary>
    /// Several may be applied to the assembly. In each format, {0} is the view name and {1} the
    /// controller. For example, Index and Home give "~/Views/Home/Index.cshtml".
    /// </summary>
    public AspMvcViewLocationFormatAttribute(string format)
    {
        Format = format;
    }

    public string Format { get; private set; }
}
