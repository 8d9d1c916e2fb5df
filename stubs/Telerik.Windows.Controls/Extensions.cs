// Stand-in for Telerik UI for WPF: the visual-tree helpers ParentOfType and ChildrenOfType (Telerik.Windows.Controls).
using System.Collections.Generic;
using System.Windows;
using System.Windows.Media;

namespace Telerik.Windows.Controls
{
    public static class ParentOfTypeExtensions
    {
        /// <summary>The nearest ancestor of type T in the visual tree (or, past its root, the logical tree).</summary>
        public static T ParentOfType<T>(this DependencyObject element) where T : DependencyObject
        {
            DependencyObject current = element == null ? null : GetParent(element);
            while (current != null)
            {
                if (current is T found)
                    return found;
                current = GetParent(current);
            }

            return null;
        }

        internal static DependencyObject GetParent(DependencyObject element)
        {
            DependencyObject parent = element is Visual || element is System.Windows.Media.Media3D.Visual3D ? VisualTreeHelper.GetParent(element) : null;
            return parent ?? LogicalTreeHelper.GetParent(element);
        }
    }

    public static class ChildrenOfTypeExtensions
    {
        /// <summary>All descendants of type T in the visual tree, nearest first.</summary>
        public static IEnumerable<T> ChildrenOfType<T>(this DependencyObject element) where T : DependencyObject
        {
            var queue = new Queue<DependencyObject>();
            queue.Enqueue(element);
            while (queue.Count > 0)
            {
                DependencyObject current = queue.Dequeue();
                if (!(current is Visual) && !(current is System.Windows.Media.Media3D.Visual3D))
                    continue;
                int count = VisualTreeHelper.GetChildrenCount(current);
                for (int i = 0; i < count; i++)
                {
                    DependencyObject child = VisualTreeHelper.GetChild(current, i);
                    if (child is T match)
                        yield return match;
                    queue.Enqueue(child);
                }
            }
        }
    }
}
