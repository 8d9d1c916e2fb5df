using System;

namespace Streamer.Launcher.Annotations;

/// <summary>
/// Allows specifying a macro for a parameter of a <see cref="SourceTemplateAttribute">source template</see>.
/// </summary>
/// <remarks>
/// You can apply the attribute on the whole method or on any of its additional parameters. The macro expression
///  is defined in the <see cref="Expression"/> property. When applied on a method, the target
///  template parameter is defined in the <see cref="Target"/> property. To apply the macro silently
///  for the parameter, set the <see cref="Editable"/> property value = -1.
/// </remarks>
/// <example>
/// Applying the attribute on a source template method:
/// <code>
/// [SourceTemplate, Macro(Target = "item", Expression = "suggestVariableName()")]
///  public static void forEach&lt;T&gt;(this IEnumerable&lt;T&gt; collection) {
///    foreach (var item in &#36;collection&#36;) {
///      //$ $END$
///    }
///  }
/// </code>
/// Applying the attribute on a template method parameter:
/// <code>
/// [SourceTemplate]
///  public static void something(this Entity x, [Macro(Expression = "guid()", Editable = -1)] string newguid) {
///    /*$ var &#36;x&#36;Id = new &#36;newguid&#36;(&#36;x&#36;.Id);
///    x.DoSomething(&#36;x&#36;Id);
///   */
///  }
/// </code>
/// </example>
[AttributeUsage(AttributeTargets.Parameter | AttributeTargets.Method, AllowMultiple = true)]
public sealed class MacroAttribute : Attribute
{
    /// <summary>
    /// Allows specifying a macro that will be executed for a <see cref="SourceTemplateAttribute">source template</see>
    ///  parameter when the template is expanded.
    /// </summary>
    public string Expression { get; set; }

    /// <summary>
    /// Allows specifying which occurrence of the target parameter becomes editable when the template is deployed.
    /// </summary>
    /// <remarks>
    /// If the target parameter is used several times in the template, only one occurrence becomes editable;
    ///  other occurrences are changed synchronously. To specify the zero-based index of the editable occurrence,
    ///  use values >= 0. To make the parameter non-editable when the template is expanded, use -1.
    ///  </remarks>
    public int Editable { get; set; }

    /// <summary>
    /// Identifies the target parameter of a <see cref="SourceTemplateAttribute">source template</see> if the
    /// <see cref="MacroAttribute"/> is applied on a template method.
    /// </summary>
    public string Target { get; set; }
}
