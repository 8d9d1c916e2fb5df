/*
 * Supplies a fixed set of colours for each ColorTheme value. Get maps an enum value to one of
 * sixteen static readonly ColorThemeDefinition fields. Each field is built once, when the type
 * initializes, by passing named arguments through P, with C turning byte triples into WPF colours.
 * Nothing here applies the colours or acts on the light flag; the palettes are plain data.
 */
using System.Windows.Media;

namespace Helium.App.Models
{
    /// <summary>
    /// Color value palettes for the <see cref="ColorTheme"/> members.
    /// </summary>
    public static class ColorThemePalettes
    {
        /// <summary>
        /// WPF's Color.FromRgb sets alpha to 255, so every colour built through this helper is
        /// fully opaque. For example, C(30, 30, 30) is an opaque dark grey.
        /// </summary>
        private static Color C(byte r, byte g, byte b) => Color.FromRgb(r, g, b);

        /// <summary>
        /// Builds a theme definition from a palette written with the palette names: the nine brush
        /// overrides are the Telerik palette colours, then the surfaces, accents and the light flag,
        /// in the definition's order (WindowBackground is MainBg ... ConsiderLight is IsLight).
        /// </summary>
        private static ColorThemeDefinition P(Color? AbyssBrush, Color? WindowBackgroundBrush, Color? SidebarBackgroundBrush,
            Color? ButtonBackgroundBrush, Color? BorderBrush, Color? ControlBackgroundBrush, Color? MutedForegroundBrush,
            Color? HoverBrush, Color? HoverForegroundBrush, Color WindowBackground, Color SidebarBackground,
            Color ToolbarBackground, Color ToolbarHover, Color ControlBackground, Color ControlHover, Color ThemePink,
            Color ThemeCyan, Color? ThemeAccent, Color OnAccentForeground, bool ConsiderLight) =>
            new(AbyssBrush, WindowBackgroundBrush, SidebarBackgroundBrush, ButtonBackgroundBrush, BorderBrush,
                ControlBackgroundBrush, MutedForegroundBrush, HoverBrush, HoverForegroundBrush, WindowBackground,
                SidebarBackground, ToolbarBackground, ToolbarHover, ControlBackground, ControlHover, ThemePink, ThemeCyan,
                ThemeAccent, OnAccentForeground, ConsiderLight);

        /// <summary>
        /// Any value without a case, such as an integer cast to ColorTheme, falls through the
        /// discard arm to WarmDark instead of throwing. A new enum member therefore shows WarmDark
        /// until it gets its own arm here. The palette fields are initialized before their first
        /// access, so this switch never returns a field that is still unset.
        /// </summary>
        public static ColorThemeDefinition Get(ColorTheme theme) => theme switch
        {
            ColorTheme.DefaultDark => DefaultDark,
            ColorTheme.WarmDark => WarmDark,
            ColorTheme.DefaultLight => DefaultLight,
            ColorTheme.WarmLight => WarmLight,
            ColorTheme.Tokyonight => Tokyonight,
            ColorTheme.Synthwave84 => Synthwave84,
            ColorTheme.OsakaJade => OsakaJade,
            ColorTheme.Darcula => Darcula,
            ColorTheme.AyuDark => AyuDark,
            ColorTheme.ShadesOfPurple => ShadesOfPurple,
            ColorTheme.Gruvbox => Gruvbox,
            ColorTheme.CatppuccinMocha => CatppuccinMocha,
            ColorTheme.Nord => Nord,
            ColorTheme.OneDarkPro => OneDarkPro,
            ColorTheme.RosePine => RosePine,
            ColorTheme.ArcticDawn => ArcticDawn,
            _ => WarmDark,
        };

        /// <summary>
        /// This is the only palette that passes null for all nine brush overrides. Its surfaces are
        /// neutral greys stepping 30, 37 and 40. Its OnAccentForeground is pure black, whereas
        /// every other dark palette reuses its own WindowBackground there.
        /// </summary>
        public static readonly ColorThemeDefinition DefaultDark = P(
            AbyssBrush: null, WindowBackgroundBrush: null, SidebarBackgroundBrush: null,
            ButtonBackgroundBrush: null, BorderBrush: null, ControlBackgroundBrush: null,
            MutedForegroundBrush: null, HoverBrush: null, HoverForegroundBrush: null,
            WindowBackground: C(30, 30, 30), SidebarBackground: C(37, 37, 38),
            ToolbarBackground: C(37, 37, 38), ToolbarHover: C(35, 35, 36),
            ControlBackground: C(40, 40, 41), ControlHover: C(37, 37, 38),
            ThemePink: C(193, 49, 163), ThemeCyan: C(51, 153, 255), ThemeAccent: null,
            OnAccentForeground: C(0, 0, 0), ConsiderLight: false);

        /// <summary>
        /// This is Get's fallback palette. It shows the pattern most later palettes follow.
        /// WindowBackground repeats AbyssBrush (15,17,23), SidebarBackground repeats
        /// WindowBackgroundBrush (24,28,37), and ToolbarBackground and ControlHover repeat
        /// SidebarBackgroundBrush (19,22,30). Editing one of those brush values usually means
        /// editing its twin too. Here HoverBrush and HoverForegroundBrush are null.
        /// </summary>
        public static readonly ColorThemeDefinition WarmDark = P(
            AbyssBrush: C(15, 17, 23), WindowBackgroundBrush: C(24, 28, 37),
            SidebarBackgroundBrush: C(19, 22, 30), ButtonBackgroundBrush: C(34, 40, 64),
            BorderBrush: C(42, 46, 61), ControlBackgroundBrush: C(47, 51, 74),
            MutedForegroundBrush: C(122, 127, 150), HoverBrush: null, HoverForegroundBrush: null,
            WindowBackground: C(15, 17, 23), SidebarBackground: C(24, 28, 37),
            ToolbarBackground: C(19, 22, 30), ToolbarHover: C(17, 20, 25),
            ControlBackground: C(24, 28, 37), ControlHover: C(19, 22, 30),
            ThemePink: C(193, 49, 163), ThemeCyan: C(51, 153, 255), ThemeAccent: null,
            OnAccentForeground: C(15, 17, 23), ConsiderLight: false);

        /// <summary>
        /// This is the light counterpart of DefaultDark. Only HoverForegroundBrush is set, to
        /// white, and ConsiderLight is true. Its hover surfaces are lighter than their bases:
        /// toolbar goes from 245 to 248, and control from 247 to 250. OnAccentForeground is a light
        /// grey (225) rather than a dark value.
        /// </summary>
        public static readonly ColorThemeDefinition DefaultLight = P(
            AbyssBrush: null, WindowBackgroundBrush: null, SidebarBackgroundBrush: null,
            ButtonBackgroundBrush: null, BorderBrush: null, ControlBackgroundBrush: null,
            MutedForegroundBrush: null, HoverBrush: null, HoverForegroundBrush: C(255, 255, 255),
            WindowBackground: C(238, 238, 242), SidebarBackground: C(245, 245, 245),
            ToolbarBackground: C(245, 245, 245), ToolbarHover: C(248, 248, 249),
            ControlBackground: C(247, 247, 248), ControlHover: C(250, 250, 251),
            ThemePink: C(193, 49, 163), ThemeCyan: C(51, 153, 255), ThemeAccent: null,
            OnAccentForeground: C(225, 225, 225), ConsiderLight: true);

        /// <summary>
        /// AbyssBrush is null here, but WindowBackgroundBrush is set. WindowBackground and
        /// SidebarBackground both reuse that value (244,246,250), and ToolbarBackground reuses
        /// SidebarBackgroundBrush (238,241,248). The hover, control and accent values are the same
        /// as DefaultLight's.
        /// </summary>
        public static readonly ColorThemeDefinition WarmLight = P(
            AbyssBrush: null, WindowBackgroundBrush: C(244, 246, 250),
            SidebarBackgroundBrush: C(238, 241, 248), ButtonBackgroundBrush: null,
            BorderBrush: C(192, 198, 216), ControlBackgroundBrush: null,
            MutedForegroundBrush: null, HoverBrush: null, HoverForegroundBrush: C(255, 255, 255),
            WindowBackground: C(244, 246, 250), SidebarBackground: C(244, 246, 250),
            ToolbarBackground: C(238, 241, 248), ToolbarHover: C(248, 248, 249),
            ControlBackground: C(247, 247, 248), ControlHover: C(250, 250, 251),
            ThemePink: C(193, 49, 163), ThemeCyan: C(51, 153, 255), ThemeAccent: null,
            OnAccentForeground: C(225, 225, 225), ConsiderLight: true);

        /// <summary>
        /// This is the first palette to set HoverBrush. ThemeCyan repeats it (122,162,247), so
        /// hover and the cyan accent are one colour. ToolbarHover (22,23,32) is darker than both
        /// ToolbarBackground (31,35,53) and WindowBackground (26,27,38).
        /// </summary>
        public static readonly ColorThemeDefinition Tokyonight = P(
            AbyssBrush: C(26, 27, 38), WindowBackgroundBrush: C(36, 40, 59),
            SidebarBackgroundBrush: C(31, 35, 53), ButtonBackgroundBrush: C(46, 50, 103),
            BorderBrush: C(65, 72, 104), ControlBackgroundBrush: C(41, 46, 66),
            MutedForegroundBrush: C(120, 124, 153), HoverBrush: C(122, 162, 247),
            HoverForegroundBrush: C(255, 255, 255),
            WindowBackground: C(26, 27, 38), SidebarBackground: C(36, 40, 59),
            ToolbarBackground: C(31, 35, 53), ToolbarHover: C(22, 23, 32),
            ControlBackground: C(30, 33, 49), ControlHover: C(31, 35, 53),
            ThemePink: C(187, 154, 247), ThemeCyan: C(122, 162, 247), ThemeAccent: null,
            OnAccentForeground: C(26, 27, 38), ConsiderLight: false);

        /// <summary>
        /// ControlBackground (28,21,56) matches none of the nine brush values, unlike most
        /// palettes. Here ThemePink and ThemeCyan are likewise set on their own rather than copied
        /// from HoverBrush. ToolbarHover (20,15,40) sits below AbyssBrush, making it the darkest
        /// surface.
        /// </summary>
        public static readonly ColorThemeDefinition Synthwave84 = P(
            AbyssBrush: C(26, 19, 51), WindowBackgroundBrush: C(36, 27, 64),
            SidebarBackgroundBrush: C(30, 22, 54), ButtonBackgroundBrush: C(46, 31, 94),
            BorderBrush: C(61, 43, 122), ControlBackgroundBrush: C(42, 32, 80),
            MutedForegroundBrush: C(157, 133, 192), HoverBrush: C(74, 46, 140),
            HoverForegroundBrush: C(255, 255, 255),
            WindowBackground: C(26, 19, 51), SidebarBackground: C(36, 27, 64),
            ToolbarBackground: C(30, 22, 54), ToolbarHover: C(20, 15, 40),
            ControlBackground: C(28, 21, 56), ControlHover: C(30, 22, 54),
            ThemePink: C(249, 42, 173), ThemeCyan: C(54, 249, 246), ThemeAccent: null,
            OnAccentForeground: C(26, 19, 51), ConsiderLight: false);

        /// <summary>
        /// ThemePink repeats HoverBrush (42,162,152). ControlBackground repeats
        /// WindowBackgroundBrush (0,45,56), so controls blend with the sidebar surface.
        /// ToolbarHover (0,15,20) drops below the darkest brush value.
        /// </summary>
        public static readonly ColorThemeDefinition OsakaJade = P(
            AbyssBrush: C(0, 20, 26), WindowBackgroundBrush: C(0, 45, 56),
            SidebarBackgroundBrush: C(5, 40, 48), ButtonBackgroundBrush: C(10, 61, 74),
            BorderBrush: C(64, 92, 98), ControlBackgroundBrush: C(7, 53, 65),
            MutedForegroundBrush: C(88, 110, 116), HoverBrush: C(42, 162, 152),
            HoverForegroundBrush: C(255, 255, 255),
            WindowBackground: C(0, 20, 26), SidebarBackground: C(0, 45, 56),
            ToolbarBackground: C(5, 40, 48), ToolbarHover: C(0, 15, 20),
            ControlBackground: C(0, 45, 56), ControlHover: C(5, 40, 48),
            ThemePink: C(42, 162, 152), ThemeCyan: C(39, 139, 211), ThemeAccent: null,
            OnAccentForeground: C(0, 20, 26), ConsiderLight: false);

        /// <summary>
        /// ThemeCyan repeats HoverBrush (104,151,187). MutedForegroundBrush (169,183,198) is much
        /// lighter than the muted values of the other dark palettes, which sit between about 88 and
        /// 157. ControlBackground (48,50,52) is not taken from any brush.
        /// </summary>
        public static readonly ColorThemeDefinition Darcula = P(
            AbyssBrush: C(43, 43, 43), WindowBackgroundBrush: C(60, 63, 65),
            SidebarBackgroundBrush: C(49, 51, 53), ButtonBackgroundBrush: C(75, 85, 99),
            BorderBrush: C(92, 99, 112), ControlBackgroundBrush: C(69, 72, 74),
            MutedForegroundBrush: C(169, 183, 198), HoverBrush: C(104, 151, 187),
            HoverForegroundBrush: C(255, 255, 255),
            WindowBackground: C(43, 43, 43), SidebarBackground: C(60, 63, 65),
            ToolbarBackground: C(49, 51, 53), ToolbarHover: C(37, 39, 40),
            ControlBackground: C(48, 50, 52), ControlHover: C(49, 51, 53),
            ThemePink: C(204, 120, 50), ThemeCyan: C(104, 151, 187), ThemeAccent: null,
            OnAccentForeground: C(43, 43, 43), ConsiderLight: false);

        /// <summary>
        /// ThemePink repeats HoverBrush (230,180,80). The surfaces climb in small steps: 13,16,23
        /// for Abyss, 16,20,28 for window and 20,24,33 for sidebar. ButtonBackgroundBrush
        /// (71,82,102) stands well above them all.
        /// </summary>
        public static readonly ColorThemeDefinition AyuDark = P(
            AbyssBrush: C(13, 16, 23), WindowBackgroundBrush: C(16, 20, 28),
            SidebarBackgroundBrush: C(20, 24, 33), ButtonBackgroundBrush: C(71, 82, 102),
            BorderBrush: C(27, 31, 41), ControlBackgroundBrush: C(22, 26, 36),
            MutedForegroundBrush: C(90, 99, 120), HoverBrush: C(230, 180, 80),
            HoverForegroundBrush: C(255, 255, 255),
            WindowBackground: C(13, 16, 23), SidebarBackground: C(16, 20, 28),
            ToolbarBackground: C(20, 24, 33), ToolbarHover: C(9, 12, 17),
            ControlBackground: C(16, 20, 28), ControlHover: C(20, 24, 33),
            ThemePink: C(230, 180, 80), ThemeCyan: C(57, 186, 230), ThemeAccent: null,
            OnAccentForeground: C(13, 16, 23), ConsiderLight: false);

        /// <summary>
        /// ButtonBackgroundBrush, WindowBackgroundBrush, SidebarBackground and ControlBackground
        /// all share 45,43,85. Buttons and controls therefore do not stand apart from that surface
        /// by colour. ThemePink and ThemeCyan are not copied from any brush.
        /// </summary>
        public static readonly ColorThemeDefinition ShadesOfPurple = P(
            AbyssBrush: C(30, 30, 63), WindowBackgroundBrush: C(45, 43, 85),
            SidebarBackgroundBrush: C(34, 34, 68), ButtonBackgroundBrush: C(45, 43, 85),
            BorderBrush: C(37, 37, 75), ControlBackgroundBrush: C(31, 31, 65),
            MutedForegroundBrush: C(165, 153, 233), HoverBrush: C(105, 67, 255),
            HoverForegroundBrush: C(255, 255, 255),
            WindowBackground: C(30, 30, 63), SidebarBackground: C(45, 43, 85),
            ToolbarBackground: C(34, 34, 68), ToolbarHover: C(24, 24, 51),
            ControlBackground: C(45, 43, 85), ControlHover: C(34, 34, 68),
            ThemePink: C(250, 208, 0), ThemeCyan: C(179, 98, 255), ThemeAccent: null,
            OnAccentForeground: C(30, 30, 63), ConsiderLight: false);

        /// <summary>
        /// ThemePink repeats HoverBrush (250,189,47). ControlBackgroundBrush repeats
        /// WindowBackgroundBrush (60,56,54). ToolbarHover (29,32,33) is darker than AbyssBrush
        /// (40,40,40).
        /// </summary>
        public static readonly ColorThemeDefinition Gruvbox = P(
            AbyssBrush: C(40, 40, 40), WindowBackgroundBrush: C(60, 56, 54),
            SidebarBackgroundBrush: C(50, 48, 47), ButtonBackgroundBrush: C(80, 73, 69),
            BorderBrush: C(102, 92, 84), ControlBackgroundBrush: C(60, 56, 54),
            MutedForegroundBrush: C(189, 174, 147), HoverBrush: C(250, 189, 47),
            HoverForegroundBrush: C(255, 255, 255),
            WindowBackground: C(40, 40, 40), SidebarBackground: C(60, 56, 54),
            ToolbarBackground: C(50, 48, 47), ToolbarHover: C(29, 32, 33),
            ControlBackground: C(60, 56, 54), ControlHover: C(50, 48, 47),
            ThemePink: C(250, 189, 47), ThemeCyan: C(131, 165, 152), ThemeAccent: null,
            OnAccentForeground: C(40, 40, 40), ConsiderLight: false);

        /// <summary>
        /// HoverForegroundBrush (205,214,244) is not white, unlike most palettes. ThemePink repeats
        /// HoverBrush (203,166,247). SidebarBackgroundBrush (24,24,37) is darker than AbyssBrush
        /// (30,30,46), so the toolbar ends up darker than the window.
        /// </summary>
        public static readonly ColorThemeDefinition CatppuccinMocha = P(
            AbyssBrush: C(30, 30, 46), WindowBackgroundBrush: C(49, 50, 68),
            SidebarBackgroundBrush: C(24, 24, 37), ButtonBackgroundBrush: C(69, 71, 90),
            BorderBrush: C(88, 91, 112), ControlBackgroundBrush: C(49, 50, 68),
            MutedForegroundBrush: C(147, 153, 178), HoverBrush: C(203, 166, 247),
            HoverForegroundBrush: C(205, 214, 244),
            WindowBackground: C(30, 30, 46), SidebarBackground: C(49, 50, 68),
            ToolbarBackground: C(24, 24, 37), ToolbarHover: C(17, 17, 27),
            ControlBackground: C(49, 50, 68), ControlHover: C(24, 24, 37),
            ThemePink: C(203, 166, 247), ThemeCyan: C(137, 180, 250), ThemeAccent: null,
            OnAccentForeground: C(30, 30, 46), ConsiderLight: false);

        /// <summary>
        /// AbyssBrush and SidebarBackgroundBrush are the same (46,52,64). As a result,
        /// WindowBackground, ToolbarBackground, ControlHover and OnAccentForeground all share that
        /// one colour. ThemePink repeats HoverBrush (136,192,208).
        /// </summary>
        public static readonly ColorThemeDefinition Nord = P(
            AbyssBrush: C(46, 52, 64), WindowBackgroundBrush: C(59, 66, 82),
            SidebarBackgroundBrush: C(46, 52, 64), ButtonBackgroundBrush: C(67, 76, 94),
            BorderBrush: C(76, 86, 106), ControlBackgroundBrush: C(59, 66, 82),
            MutedForegroundBrush: C(97, 110, 136), HoverBrush: C(136, 192, 208),
            HoverForegroundBrush: C(255, 255, 255),
            WindowBackground: C(46, 52, 64), SidebarBackground: C(59, 66, 82),
            ToolbarBackground: C(46, 52, 64), ToolbarHover: C(37, 42, 53),
            ControlBackground: C(59, 66, 82), ControlHover: C(46, 52, 64),
            ThemePink: C(136, 192, 208), ThemeCyan: C(129, 161, 193), ThemeAccent: null,
            OnAccentForeground: C(46, 52, 64), ConsiderLight: false);

        /// <summary>
        /// As in Nord, AbyssBrush and SidebarBackgroundBrush share 33,37,43, so window, toolbar and
        /// control hover coincide. ThemeCyan repeats HoverBrush (97,175,239).
        /// </summary>
        public static readonly ColorThemeDefinition OneDarkPro = P(
            AbyssBrush: C(33, 37, 43), WindowBackgroundBrush: C(40, 44, 52),
            SidebarBackgroundBrush: C(33, 37, 43), ButtonBackgroundBrush: C(44, 49, 60),
            BorderBrush: C(62, 68, 81), ControlBackgroundBrush: C(40, 44, 52),
            MutedForegroundBrush: C(92, 99, 112), HoverBrush: C(97, 175, 239),
            HoverForegroundBrush: C(255, 255, 255),
            WindowBackground: C(33, 37, 43), SidebarBackground: C(40, 44, 52),
            ToolbarBackground: C(33, 37, 43), ToolbarHover: C(26, 29, 35),
            ControlBackground: C(40, 44, 52), ControlHover: C(33, 37, 43),
            ThemePink: C(198, 120, 221), ThemeCyan: C(97, 175, 239), ThemeAccent: null,
            OnAccentForeground: C(33, 37, 43), ConsiderLight: false);

        /// <summary>
        /// HoverForegroundBrush (224,222,244) is not white. BorderBrush (110,106,134) is far
        /// lighter than every surface in this palette, whose largest channel is 58. ThemePink and
        /// ThemeCyan are set independently of HoverBrush.
        /// </summary>
        public static readonly ColorThemeDefinition RosePine = P(
            AbyssBrush: C(25, 23, 36), WindowBackgroundBrush: C(31, 29, 46),
            SidebarBackgroundBrush: C(25, 23, 36), ButtonBackgroundBrush: C(38, 35, 58),
            BorderBrush: C(110, 106, 134), ControlBackgroundBrush: C(31, 29, 46),
            MutedForegroundBrush: C(144, 140, 170), HoverBrush: C(180, 99, 122),
            HoverForegroundBrush: C(224, 222, 244),
            WindowBackground: C(25, 23, 36), SidebarBackground: C(31, 29, 46),
            ToolbarBackground: C(25, 23, 36), ToolbarHover: C(19, 17, 26),
            ControlBackground: C(31, 29, 46), ControlHover: C(25, 23, 36),
            ThemePink: C(235, 188, 186), ThemeCyan: C(196, 167, 231), ThemeAccent: null,
            OnAccentForeground: C(25, 23, 36), ConsiderLight: false);

        /// <summary>
        /// This is the third palette with ConsiderLight true and the only light one that sets all
        /// nine overrides. Unlike the other two light palettes, ToolbarHover (221,226,234) is
        /// darker than ToolbarBackground (237,240,245), while ControlHover (245,247,250) is lighter
        /// than ControlBackground. ThemePink and ThemeCyan are Tokyonight's cyan and pink swapped.
        /// </summary>
        public static readonly ColorThemeDefinition ArcticDawn = P(
            AbyssBrush: C(232, 236, 240), WindowBackgroundBrush: C(240, 243, 247),
            SidebarBackgroundBrush: C(237, 240, 245), ButtonBackgroundBrush: C(216, 223, 232),
            BorderBrush: C(197, 205, 217), ControlBackgroundBrush: C(221, 226, 234),
            MutedForegroundBrush: C(123, 135, 153), HoverBrush: C(122, 162, 247),
            HoverForegroundBrush: C(255, 255, 255),
            WindowBackground: C(232, 236, 240), SidebarBackground: C(240, 243, 247),
            ToolbarBackground: C(237, 240, 245), ToolbarHover: C(221, 226, 234),
            ControlBackground: C(228, 232, 239), ControlHover: C(245, 247, 250),
            ThemePink: C(122, 162, 247), ThemeCyan: C(187, 154, 247), ThemeAccent: null,
            OnAccentForeground: C(205, 211, 220), ConsiderLight: true);
    }
}
