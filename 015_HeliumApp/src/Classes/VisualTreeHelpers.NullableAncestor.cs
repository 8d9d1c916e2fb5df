/*
 * Walks the WPF visual tree to find descendants, or the nearest ancestor, of a given type.
 */
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace Helium.App.Classes;

public static class VisualTreeHelpers
{
	public static IEnumerable<T> FindVisualChildren<T>(DependencyObject depObj) where T : DependencyObject
	{
		if (depObj == null) yield break;

		for (int i = 0; i < VisualTreeHelper.GetChildrenCount(depObj); i++)
		{
			DependencyObject child = VisualTreeHelper.GetChild(depObj, i);

			if (child is T t)
				yield return t;

			// The recursion runs after the yield, so a match's own matching descendants are
			// returned too, in depth-first order.
			foreach (T childOfChild in FindVisualChildren<T>(child))
				yield return childOfChild;
		}
	}

	public static T? FindAncestor<T>(DependencyObject start) where T : DependencyObject
	{
		var current = start;
		while (current != null)
		{
			// The start element itself is checked first. Reaching the root with no match returns
			// null.
			if (current is T match)
				return match;
			current = VisualTreeHelper.GetParent(current);
		}
		return default;
	}
}
