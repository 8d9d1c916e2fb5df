/*
 * Exceptionless event plugin that cancels submission in three cases: an exception whose message is
 * exactly "OnShutDown", or an InvalidOperationException, either the inner exception or the
 * exception itself, whose message mentions both DependencyProperty.UnsetValue and BorderBrush.
 */
using Exceptionless.Plugins;

namespace Helium.App.Infrastructure.Telemetry;

[Priority(19)]
public class IgnoreWpfBorderBrushEventPlugin : IEventPlugin
{
  public void Run(EventPluginContext context)
  {
    var exception = context.ContextData.GetException();
    // Exact match only, so a message that merely contains "OnShutDown" is still reported.
    if (exception?.Message == "OnShutDown")
    {
      context.Cancel = true;
      return;
    }
    if (exception?.InnerException != null && exception.InnerException is InvalidOperationException ex && 
        !string.IsNullOrEmpty(ex.Message) && ex.Message.Contains("DependencyProperty.UnsetValue") && ex.Message.Contains("BorderBrush"))
    {
      context.Cancel = true;
      return;
    }
    // The pattern fails for a null exception, other types, or a null or empty message, leaving the
    // event uncancelled.
    if (context.ContextData.GetException() is not InvalidOperationException { Message: not null and not "" } ex2)
    {
      return;
    }
    if (!ex2.Message.Contains("DependencyProperty.UnsetValue")  || 
        !ex2.Message.Contains("BorderBrush"))
    {
      return;
    }
    context.Cancel = true;
  }
}
