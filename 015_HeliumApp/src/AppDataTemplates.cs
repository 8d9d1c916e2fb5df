/*
 * Builds WPF data templates in code rather than XAML, one for HeliumAlbum and one for
 * HeliumArtist, each a StackPanel of bound children described through FrameworkElementFactory.
 * Callers supply the visibility converters, so these templates never decide for themselves which
 * bool or string values hide an element. The album template's plain text rows all go through
 * AddText, which binds once.
 */
using Helium.App.Models.Types;
using Helium.App.UserControls;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using Helium.Models;

namespace Helium.App
{
    public static class AppDataTemplates
    {
        /// <summary>
        /// The checkbox and glyph use OneWay bindings, so they follow later changes to IsSelected
        /// and HasReview but never write back to the album. The nine text rows below use one-time
        /// bindings and show values as they were when the template was applied.
        /// </summary>
        public static DataTemplate CreateAlbumTemplate(IValueConverter booleanToVisibilityConverter)
        {
            var root = new FrameworkElementFactory(typeof(StackPanel));

            var selectedCheckBox = new FrameworkElementFactory(typeof(CheckBox));
            selectedCheckBox.SetBinding(CheckBox.IsCheckedProperty, new Binding(nameof(HeliumAlbum.IsSelected)) { Mode = BindingMode.OneWay });
            root.AppendChild(selectedCheckBox);

            var reviewGlyph = new FrameworkElementFactory(typeof(GlyphControl));
            // Visibility comes from HasReview through the caller's converter, so a converter that
            // does not return a Visibility value leaves the binding without a usable result.
            reviewGlyph.SetBinding(UIElement.VisibilityProperty, new Binding(nameof(HeliumAlbum.HasReview)) { Mode = BindingMode.OneWay, Converter = booleanToVisibilityConverter });
            root.AppendChild(reviewGlyph);

            AddText(root, nameof(HeliumAlbum.AlbumArtist));
            AddText(root, nameof(HeliumAlbum.AlbumName));
            AddText(root, nameof(HeliumAlbum.AlbumLabel));
            AddText(root, nameof(HeliumAlbum.ReleaseYear));
            AddText(root, nameof(HeliumAlbum.DurationVis));
            AddText(root, nameof(HeliumAlbum.TotalCds));
            AddText(root, nameof(HeliumAlbum.TotalItems));
            AddText(root, nameof(HeliumAlbum.PartOfSeries));
            AddText(root, nameof(HeliumAlbum.ReleaseTypeStringNoFmt));

            // The DataTemplate's DataType is HeliumAlbum, so WPF can pick it by type when no key
            // is given.
            return new DataTemplate(typeof(HeliumAlbum)) { VisualTree = root };
        }

        public static DataTemplate CreateArtistTemplate(IValueConverter stringToVisibilityConverter)
        {
            var root = new FrameworkElementFactory(typeof(StackPanel));

            // Both Visibility and Text bind to BornName, so the converter can hide the row based
            // on the same string it would display.
            var bornNameText = new FrameworkElementFactory(typeof(TextBlock));
            bornNameText.SetBinding(UIElement.VisibilityProperty, new Binding(nameof(HeliumArtist.BornName)) { Mode = BindingMode.OneWay, Converter = stringToVisibilityConverter });
            bornNameText.SetBinding(TextBlock.TextProperty, new Binding(nameof(HeliumArtist.BornName)) { Mode = BindingMode.OneWay });
            root.AppendChild(bornNameText);

            var countryText = new FrameworkElementFactory(typeof(TextBlock));
            countryText.SetBinding(UIElement.VisibilityProperty, new Binding(nameof(HeliumArtist.CountryStringWithArtistGroup)) { Mode = BindingMode.OneWay, Converter = stringToVisibilityConverter });
            countryText.SetBinding(TextBlock.TextProperty, new Binding(nameof(HeliumArtist.CountryStringWithArtistGroup)) { Mode = BindingMode.OneWay });
            root.AppendChild(countryText);

            return new DataTemplate(typeof(HeliumArtist)) { VisualTree = root };
        }

        /// <summary>
        /// Appends a TextBlock bound OneTime to the given property path on the item's data context;
        /// later changes on the model do not refresh it.
        /// </summary>
        private static void AddText(FrameworkElementFactory parent, string path)
        {
            var text = new FrameworkElementFactory(typeof(TextBlock));
            text.SetBinding(TextBlock.TextProperty, new Binding(path) { Mode = BindingMode.OneTime });
            parent.AppendChild(text);
        }
    }
}
