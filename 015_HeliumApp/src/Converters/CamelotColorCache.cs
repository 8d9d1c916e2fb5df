/*
 * Turns a Camelot-wheel key code such as "8A" into a shared SolidColorBrush for display.
 * ForCamelotCode upper-cases the code and looks it up in a table of 24 codes, positions 1 to 12,
 * each with an A and a B suffix. A null or empty code gets NoneBrush, and any other code missing
 * from the table gets UnknownKeyBrush. Every caller receives the same static brush instances.
 */
using System;
using System.Collections.Generic;
using System.Windows.Media;

namespace Helium.App.Converters
{
    public static class CamelotColorCache
    {
        /// <summary>
        /// The code is upper-cased with invariant rules, so the result does not depend on the
        /// current culture. For example, "8a" becomes "8A" and returns Position8AMinorBrush. The
        /// code is not trimmed, so "8A " or "13A" finds no entry and returns UnknownKeyBrush.
        /// </summary>
        public static SolidColorBrush ForCamelotCode(string? camelotWheel)
        {
            if (string.IsNullOrEmpty(camelotWheel))
                return NoneBrush; // camelotWheel isn't set when it's empty, so noting to display
            return BrushesByCamelotCode.TryGetValue(camelotWheel.ToUpperInvariant(), out var brush) ? brush : UnknownKeyBrush;
        }

        //colors copied from here: https://cdn.serato.com/feature-images/files/3.4.2/serato-key-chart_v2.jpg
        //color 1A and 10A are the same in this chart, but in Rekordbox they are different, so I've created a third shade for 1A as done in Rekordbox
        public static SolidColorBrush Position1AMinorBrush = new(Color.FromRgb(0x6D, 0xF4, 0xDF));
        public static SolidColorBrush Position1BMajorBrush = new(Color.FromRgb(0x0A, 0xED, 0xC9));
        public static SolidColorBrush Position2AMinorBrush = new(Color.FromRgb(0x8B, 0xF4, 0xB3));
        public static SolidColorBrush Position2BMajorBrush = new(Color.FromRgb(0x3E, 0xEE, 0x80));
        public static SolidColorBrush Position3AMinorBrush = new(Color.FromRgb(0xB7, 0xF7, 0x95));
        public static SolidColorBrush Position3BMajorBrush = new(Color.FromRgb(0x87, 0xF2, 0x4F));
        public static SolidColorBrush Position4AMinorBrush = new(Color.FromRgb(0xFE, 0xDF, 0x90));
        public static SolidColorBrush Position4BMajorBrush = new(Color.FromRgb(0xFF, 0xCB, 0x48));
        public static SolidColorBrush Position5AMinorBrush = new(Color.FromRgb(0xFF, 0xC6, 0xB1));
        public static SolidColorBrush Position5BMajorBrush = new(Color.FromRgb(0xFF, 0xA0, 0x7C));
        public static SolidColorBrush Position6AMinorBrush = new(Color.FromRgb(0xFF, 0xB8, 0xBF));
        public static SolidColorBrush Position6BMajorBrush = new(Color.FromRgb(0xFF, 0x88, 0x94));
        public static SolidColorBrush Position7AMinorBrush = new(Color.FromRgb(0xFF, 0xB3, 0xD2));
        public static SolidColorBrush Position7BMajorBrush = new(Color.FromRgb(0xFF, 0x81, 0xB4));
        public static SolidColorBrush Position8AMinorBrush = new(Color.FromRgb(0xF4, 0xB4, 0xE7));
        public static SolidColorBrush Position8BMajorBrush = new(Color.FromRgb(0xED, 0x83, 0xDA));
        public static SolidColorBrush Position9AMinorBrush = new(Color.FromRgb(0xE1, 0xBC, 0xFF));
        public static SolidColorBrush Position9BMajorBrush = new(Color.FromRgb(0xCC, 0x8F, 0xFF));
        public static SolidColorBrush Position10AMinorBrush = new(Color.FromRgb(0xC5, 0xD4, 0xFF));
        public static SolidColorBrush Position10BMajorBrush = new(Color.FromRgb(0x9F, 0xB7, 0xFF));
        public static SolidColorBrush Position11AMinorBrush = new(Color.FromRgb(0x9A, 0xE8, 0xFB));
        public static SolidColorBrush Position11BMajorBrush = new(Color.FromRgb(0x57, 0xD9, 0xF9));
        public static SolidColorBrush Position12AMinorBrush = new(Color.FromRgb(0x6B, 0xF3, 0xF3));
        public static SolidColorBrush Position12BMajorBrush = new(Color.FromRgb(0x0A, 0xEC, 0xEB));
        /// <summary>
        /// Being transparent, this brush paints nothing for tracks whose key is unset.
        /// </summary>
        public static SolidColorBrush NoneBrush = new(Colors.Transparent);
        /// <summary>
        /// This brush covers any non-empty code that is not one of the 24 table keys.
        /// </summary>
        public static SolidColorBrush UnknownKeyBrush = new(Color.FromRgb(0xC0, 0xC0, 0xC0));

        /// <summary>
        /// Static field initializers run in the order they appear in the source, so this table must
        /// stay below the brush fields; if it were moved above them, it would capture null values.
        /// The default string comparer is case-sensitive, which is why every key is upper-case and
        /// ForCamelotCode upper-cases its input.
        /// </summary>
        private static readonly Dictionary<string, SolidColorBrush> BrushesByCamelotCode = new()
        {
            { "1A", Position1AMinorBrush },
            { "1B", Position1BMajorBrush },
            { "2A", Position2AMinorBrush },
            { "2B", Position2BMajorBrush },
            { "3A", Position3AMinorBrush },
            { "3B", Position3BMajorBrush },
            { "4A", Position4AMinorBrush },
            { "4B", Position4BMajorBrush },
            { "5A", Position5AMinorBrush },
            { "5B", Position5BMajorBrush },
            { "6A", Position6AMinorBrush },
            { "6B", Position6BMajorBrush },
            { "7A", Position7AMinorBrush },
            { "7B", Position7BMajorBrush },
            { "8A", Position8AMinorBrush },
            { "8B", Position8BMajorBrush },
            { "9A", Position9AMinorBrush },
            { "9B", Position9BMajorBrush },
            { "10A", Position10AMinorBrush },
            { "10B", Position10BMajorBrush },
            { "11A", Position11AMinorBrush },
            { "11B", Position11BMajorBrush },
            { "12A", Position12AMinorBrush },
            { "12B", Position12BMajorBrush },
        };
    }
}
