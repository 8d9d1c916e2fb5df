/*
 * Pairs a navigation page type with a flag for whether its button is visible.
 */
using Helium.Abstractions.Types;

namespace Helium.App.Models
{
    public class NavigationButtonDisplayHolder
    {
        public NavPageType NavPageType { get; set; }
        public bool IsVisible { get; set; }
    }
}
