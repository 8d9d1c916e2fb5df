/*
 * Serializable string form of a color theme, used to read and write themes as JSON with hex color
 * strings. ToDefinition parses every string into a WPF Color to build a ColorThemeDefinition, and
 * FromDefinition goes the other way by formatting each color as "#RRGGBB". Only RGB is kept in
 * both directions, so any alpha channel in a definition is lost on a round trip.
 */
using System;
using System.Text.Json.Serialization;
using System.Windows.Media;

namespace Helium.App.Models;

public class ColorThemeJson
{
    public bool IsLight { get; init; }
    public string? TelerikMain { get; init; }
    public string? TelerikPrimary { get; init; }
    public string? TelerikAlternative { get; init; }
    public string? TelerikMouseOver { get; init; }
    public string? TelerikBasic { get; init; }
    public string? TelerikComplementary { get; init; }
    public string? TelerikStrong { get; init; }
    public string? TelerikAccentMain { get; init; }
    public string? TelerikSelected { get; init; }
    public string? PlayingTrackColor { get; init; }

    /// <summary>
    /// Not written to or read from JSON; it is settable after loading so the source file name can
    /// be attached to the theme.
    /// </summary>
    [JsonIgnore]
    public string? FileName { get; set; }

    public string Title { get; init; } = string.Empty;
    /// <summary>
    /// When the JSON omits one of these required colors, the initializer value is kept, so parsing
    /// in ToDefinition still has a hex string to work with.
    /// </summary>
    public string MainBg { get; init; } = "#1E1E1E";
    public string PrimaryBg { get; init; } = "#252526";
    public string AlternativeBg { get; init; } = "#252526";
    public string LsbBg { get; init; } = "#232324";
    public string ThumbnailBottomBg { get; init; } = "#282829";
    public string QteBg { get; init; } = "#252526";
    public string PrimaryAccent { get; init; } = "#C131A3";
    public string SecondaryAccent { get; init; } = "#3399FF";
    public string TickBgColor { get; init; } = "#000000";

    /// <summary>
    /// Throws if any non-null color string is malformed, because Parse relies on Convert.ToByte and
    /// Substring without validation.
    /// </summary>
    public ColorThemeDefinition ToDefinition()
    {
        return new ColorThemeDefinition(
            ParseNullable(TelerikMain), ParseNullable(TelerikPrimary), ParseNullable(TelerikAlternative), ParseNullable(TelerikMouseOver),
            ParseNullable(TelerikBasic), ParseNullable(TelerikComplementary), ParseNullable(TelerikStrong), ParseNullable(TelerikAccentMain),
            ParseNullable(TelerikSelected), Parse(MainBg), Parse(PrimaryBg), Parse(AlternativeBg), Parse(LsbBg), Parse(ThumbnailBottomBg),
            Parse(QteBg), Parse(PrimaryAccent), Parse(SecondaryAccent), ParseNullable(PlayingTrackColor), Parse(TickBgColor), IsLight);
    }

    /// <summary>
    /// The definition carries no title, so the caller supplies it; FileName is left unset.
    /// </summary>
    public static ColorThemeJson FromDefinition(string title, ColorThemeDefinition d)
    {
        return new ColorThemeJson
        {
            Title = title,
            IsLight = d.IsLight,
            TelerikMain = Hex(d.TelerikMain), TelerikPrimary = Hex(d.TelerikPrimary), TelerikAlternative = Hex(d.TelerikAlternative),
            TelerikMouseOver = Hex(d.TelerikMouseOver), TelerikBasic = Hex(d.TelerikBasic), TelerikComplementary = Hex(d.TelerikComplementary),
            TelerikStrong = Hex(d.TelerikStrong), TelerikAccentMain = Hex(d.TelerikAccentMain), TelerikSelected = Hex(d.TelerikSelected),
            MainBg = Hex(d.MainBg), PrimaryBg = Hex(d.PrimaryBg), AlternativeBg = Hex(d.AlternativeBg), LsbBg = Hex(d.LsbBg),
            ThumbnailBottomBg = Hex(d.ThumbnailBottomBg), QteBg = Hex(d.QteBg), PrimaryAccent = Hex(d.PrimaryAccent), SecondaryAccent = Hex(d.SecondaryAccent),
            PlayingTrackColor = Hex(d.PlayingTrackColor), TickBgColor = Hex(d.TickBgColor)
        };
    }

    private static Color Parse(string hex)
    {
        // Only the leading '#' is removed, and the next six characters are read as RR, GG and BB;
        // anything after them is ignored. For example, "#3399FF" gives r=51, g=153, b=255.
        hex = hex.TrimStart('#');
        var r = Convert.ToByte(hex.Substring(0, 2), 16);
        var g = Convert.ToByte(hex.Substring(2, 2), 16);
        var b = Convert.ToByte(hex.Substring(4, 2), 16);
        // FromRgb produces an opaque color, with alpha set to 255.
        return Color.FromRgb(r, g, b);
    }

    /// <summary>
    /// A missing optional color stays null rather than falling back to a default.
    /// </summary>
    private static Color? ParseNullable(string? hex) => hex is null ? null : Parse(hex);

    /// <summary>
    /// Writes uppercase two-digit hex per channel, so 51,153,255 becomes "#3399FF", matching what
    /// Parse reads.
    /// </summary>
    private static string Hex(Color c) => $"#{c.R:X2}{c.G:X2}{c.B:X2}";
    private static string? Hex(Color? c) => c.HasValue ? Hex(c.Value) : null;
}
