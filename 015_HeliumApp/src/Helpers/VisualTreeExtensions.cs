using System.Collections.Generic;
using System.Windows;
using Helium.App.Classes;

namespace Helium.App.Helpers;

/// <summary>The thumbnail and track lists' lookup of the controls inside an item container.</summary>
public static class VisualTreeExtensions
{
    /// <summary>Every descendant of type T in the visual tree below the element.</summary>
    public static IEnumerable<T> FindVisualChilds<T>(this DependencyObject element) where T : DependencyObject
    {
        return VisualTreeHelpers.FindVisualChildren<T>(element);
    }
}
