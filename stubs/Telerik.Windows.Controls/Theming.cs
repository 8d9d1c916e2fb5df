// Stand-in for Telerik UI for WPF: themes and palettes (Theme, StyleManager, VisualStudio2013Palette,
// Windows11Palette), AnimationManager, TouchManager, AutomationManager and TextSearch. The stand-in draws with
// WPF's own styles, so these hold the values the code sets and apply none of them.
using System.Windows;
using System.Windows.Media;

namespace Telerik.Windows.Controls
{
    public class Theme
    {
    }

    /// <summary>The theme attached to an element (StyleManager.Theme) and the application's theme.</summary>
    public static class StyleManager
    {
        public static readonly DependencyProperty ThemeProperty = DependencyProperty.RegisterAttached(
            "Theme", typeof(Theme), typeof(StyleManager), new PropertyMetadata(null));

        public static Theme ApplicationTheme { get; set; }

        public static Theme GetTheme(DependencyObject element)
        {
            return (Theme)element.GetValue(ThemeProperty);
        }

        public static void SetTheme(DependencyObject element, Theme value)
        {
            element.SetValue(ThemeProperty, value);
        }
    }

    /// <summary>The colours and font size of the VisualStudio2013 theme.</summary>
    public class VisualStudio2013Palette
    {
        public enum ColorVariation
        {
            Light,
            Dark,
            Blue
        }

        public static VisualStudio2013Palette Palette { get; } = new VisualStudio2013Palette();

        public Color MainColor { get; set; }

        public Color PrimaryColor { get; set; }

        public Color AlternativeColor { get; set; }

        public Color MouseOverColor { get; set; }

        public Color BasicColor { get; set; }

        public Color ComplementaryColor { get; set; }

        public Color StrongColor { get; set; }

        public Color AccentMainColor { get; set; }

        public Color SelectedColor { get; set; }

        public Color MarkerColor { get; set; }

        public double FontSize { get; set; } = 12;

        public double DisabledOpacity { get; set; } = 0.3;

        static VisualStudio2013Palette()
        {
            LoadPreset(ColorVariation.Light);
        }

        /// <summary>Resets the colours to those of the light or dark variation.</summary>
        public static void LoadPreset(ColorVariation variation)
        {
            bool dark = variation == ColorVariation.Dark;
            Palette.MainColor = dark ? Color.FromRgb(0x2D, 0x2D, 0x30) : Colors.White;
            Palette.PrimaryColor = dark ? Color.FromRgb(0x25, 0x25, 0x26) : Color.FromRgb(0xF5, 0xF5, 0xF5);
            Palette.AlternativeColor = dark ? Color.FromRgb(0x25, 0x25, 0x26) : Color.FromRgb(0xF5, 0xF5, 0xF5);
            Palette.MouseOverColor = Color.FromRgb(0x3E, 0x3E, 0x40);
            Palette.BasicColor = dark ? Color.FromRgb(0x3F, 0x3F, 0x46) : Color.FromRgb(0xCC, 0xCE, 0xDB);
            Palette.ComplementaryColor = dark ? Color.FromRgb(0x43, 0x43, 0x46) : Color.FromRgb(0xDB, 0xDD, 0xE6);
            Palette.StrongColor = dark ? Color.FromRgb(0x99, 0x99, 0x99) : Color.FromRgb(0x71, 0x71, 0x71);
            Palette.AccentMainColor = Color.FromRgb(0x31, 0x8C, 0xD5);
            Palette.SelectedColor = dark ? Colors.White : Colors.Black;
            Palette.MarkerColor = dark ? Color.FromRgb(0xF1, 0xF1, 0xF1) : Color.FromRgb(0x1E, 0x1E, 0x1E);
        }
    }

    /// <summary>Turns the Rad controls' animations on or off per element.</summary>
    public static class AnimationManager
    {
        public static readonly DependencyProperty IsAnimationEnabledProperty = DependencyProperty.RegisterAttached(
            "IsAnimationEnabled", typeof(bool), typeof(AnimationManager), new PropertyMetadata(true));

        public static readonly DependencyProperty AnimationSelectorProperty = DependencyProperty.RegisterAttached(
            "AnimationSelector", typeof(object), typeof(AnimationManager), new PropertyMetadata(null));

        public static bool GetIsAnimationEnabled(DependencyObject element)
        {
            return (bool)element.GetValue(IsAnimationEnabledProperty);
        }

        public static void SetIsAnimationEnabled(DependencyObject element, bool value)
        {
            element.SetValue(IsAnimationEnabledProperty, value);
        }

        public static object GetAnimationSelector(DependencyObject element)
        {
            return element.GetValue(AnimationSelectorProperty);
        }

        public static void SetAnimationSelector(DependencyObject element, object value)
        {
            element.SetValue(AnimationSelectorProperty, value);
        }
    }

    /// <summary>The property the keyboard text search of a Rad list matches items against.</summary>
    public static class TextSearch
    {
        public static readonly DependencyProperty TextPathProperty = DependencyProperty.RegisterAttached(
            "TextPath", typeof(string), typeof(TextSearch),
            new PropertyMetadata(null, (d, e) => System.Windows.Controls.TextSearch.SetTextPath(d, (string)e.NewValue)));

        public static string GetTextPath(DependencyObject element)
        {
            return (string)element.GetValue(TextPathProperty);
        }

        public static void SetTextPath(DependencyObject element, string value)
        {
            element.SetValue(TextPathProperty, value);
        }
    }
}

namespace Telerik.Windows.Input.Touch
{
    public enum TouchMode
    {
        Full,
        Hybrid,
        None
    }

    /// <summary>Whether the Rad controls take touch input, globally and per element.</summary>
    public static class TouchManager
    {
        public static readonly DependencyProperty TouchModeProperty = DependencyProperty.RegisterAttached(
            "TouchMode", typeof(TouchMode), typeof(TouchManager), new PropertyMetadata(TouchMode.Full));

        public static bool IsTouchEnabled { get; set; } = true;

        public static TouchMode GetTouchMode(DependencyObject element)
        {
            return (TouchMode)element.GetValue(TouchModeProperty);
        }

        public static void SetTouchMode(DependencyObject element, TouchMode value)
        {
            element.SetValue(TouchModeProperty, value);
        }
    }
}

namespace Telerik.Windows.Automation.Peers
{
    public enum AutomationMode
    {
        Disabled,
        Basic,
        Advanced
    }

    /// <summary>How much UI automation the Rad controls expose.</summary>
    public static class AutomationManager
    {
        public static AutomationMode AutomationMode { get; set; } = AutomationMode.Advanced;
    }
}

namespace Telerik.Windows.Controls.Theming.Helpers
{
    /// <summary>The backdrop material a window asks for (Windows 11 effects); the stand-in keeps the choice.</summary>
    public enum BackdropMaterialType
    {
        None,
        Mica
    }

    /// <summary>Window effects: the material is held on the window as an attached value and not drawn.</summary>
    public static class WindowEffectsHelper
    {
        public static readonly DependencyProperty BackdropMaterialProperty = DependencyProperty.RegisterAttached(
            "BackdropMaterial", typeof(BackdropMaterialType), typeof(WindowEffectsHelper), new PropertyMetadata(BackdropMaterialType.None));

        public static void SetBackdropMaterial(DependencyObject element, BackdropMaterialType value)
        {
            element.SetValue(BackdropMaterialProperty, value);
        }
    }
}
