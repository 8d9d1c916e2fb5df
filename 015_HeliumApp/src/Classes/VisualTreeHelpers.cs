/*
 * Walks the WPF visual tree, either down from an element to find descendants of a given type or up
 * from an element to its nearest ancestor of that type.
 */
using System.Collections.Generic;
using System.Windows;
using System.Windows.Media;

namespace Helium.App.Classes {
    public static class VisualTreeHelpers {
        public static IEnumerable<T> FindVisualChildren<T>(DependencyObject depObj)
          where T : DependencyObject {
            if(depObj == null) yield break;

            for(var i = 0; i < VisualTreeHelper.GetChildrenCount(depObj); i++) {
                var child = VisualTreeHelper.GetChild(depObj, i);

                switch(child) {
                    case T obj:
                        yield return obj;
                        break;
                }

                // Recurses even into children that matched, so matches are yielded lazily in
                // depth-first pre-order at every depth.
                foreach(var childOfChild in FindVisualChildren<T>(child))
                    yield return childOfChild;
            }
        }

        public static T FindAncestor<T>(DependencyObject start)
          where T : DependencyObject {
            // The start element itself is tested first, and null is returned when nothing up to
            // the root matches.
            for(DependencyObject ancestor = start;
                ancestor != null;
                ancestor = VisualTreeHelper.GetParent(ancestor)) {
                if(ancestor is T foundAncestor)
                    return foundAncestor;
            }

            return null;
        }
    }
}
