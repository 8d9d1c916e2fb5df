// Stand-in for Telerik UI for WPF (Telerik.Windows): the routed-event args the Rad controls raise.
using System.Windows;

namespace Telerik.Windows
{
    /// <summary>Routed event args of the Rad controls (menu item clicks, tree expansion, context menu opening).</summary>
    public class RadRoutedEventArgs : RoutedEventArgs
    {
        public RadRoutedEventArgs()
        {
        }

        public RadRoutedEventArgs(RoutedEvent routedEvent) : base(routedEvent)
        {
        }

        public RadRoutedEventArgs(RoutedEvent routedEvent, object source) : base(routedEvent, source)
        {
        }
    }

    public delegate void RadRoutedEventHandler(object sender, RadRoutedEventArgs e);
}
