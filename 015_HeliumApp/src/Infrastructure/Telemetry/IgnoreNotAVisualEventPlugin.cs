/*
 * Exceptionless event plugin that cancels submission when the event's exception is an
 * InvalidOperationException whose message mentions both System.Windows.Documents.Hyperlink and
 * Visual3D.
 */
using Exceptionless.Plugins;

namespace Helium.App.Infrastructure.Telemetry;

[Priority(20)]
public class IgnoreNotAVisualEventPlugin : IEventPlugin
{
  public void Run(EventPluginContext context)
  {
    context.Cancel = false;
    var exception = context.ContextData.GetException();
    
    if (exception is InvalidOperationException && !string.IsNullOrEmpty(exception.Message) && 
        exception.Message.Contains("System.Windows.Documents.Hyperlink") && 
        exception.Message.Contains("Visual3D"))
    {
      context.Cancel = true;
    }
  }
}
