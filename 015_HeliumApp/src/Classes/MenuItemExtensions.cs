/*
 * Adds an attached integer property to Telerik's RadMenuItem. Once the item has loaded, the
 * property sets the column span of the rectangle named HighlightVisual in the item's visual tree.
 */
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using Telerik.Windows.Controls;

namespace Helium.App.Classes
{
    public class MenuItemExtensions
    {
        public static readonly DependencyProperty RectangleColumnSpanProperty =
            DependencyProperty.RegisterAttached(
                "RectangleColumnSpan",
                typeof(int),
                typeof(MenuItemExtensions),
                new PropertyMetadata(4, OnRectangleColumnSpanChanged));

        public static int GetRectangleColumnSpan(DependencyObject obj)
        {
            return (int)obj.GetValue(RectangleColumnSpanProperty);
        }

        public static void SetRectangleColumnSpan(DependencyObject obj, int value)
        {
            obj.SetValue(RectangleColumnSpanProperty, value);
        }

        /// <summary>
        /// WPF calls this only when the value changes, so setting the default of 4 attaches no
        /// Loaded handler. Any element that is not a RadMenuItem throws on the cast.
        /// </summary>
        private static void OnRectangleColumnSpanChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var menuItem = (RadMenuItem)d;
            menuItem.Loaded += RadMenuItem_Loaded;
        }

        private static void RadMenuItem_Loaded(object sender, RoutedEventArgs e)
        {
            var menuItem = (RadMenuItem)sender;
            var rectangle = menuItem.ChildrenOfType<System.Windows.Shapes.Rectangle>()
                                    .FirstOrDefault(r => r.Name == "HighlightVisual");

            // If no rectangle by that name is found, the item is left unchanged.
            if (rectangle != null)
            {
                int columnSpan = GetRectangleColumnSpan(menuItem);

                Grid.SetColumnSpan(rectangle, columnSpan);
            }
        }
    }
}
