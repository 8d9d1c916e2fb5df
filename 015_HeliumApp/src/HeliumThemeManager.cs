using Helium.App.Models;
using Helium.App.Models.Helpers;
using System.IO;
using System.Text.Json;

namespace Helium.App;

/// <summary>
/// Manages Helium's theme library on disk: Themes/&lt;Name&gt;.json.
/// </summary>
internal static class HeliumThemeManager
{
    /// <summary>
    /// This must match the "WarmDark" stem plus ".json" in BuiltInThemes so the default resolves to
    /// a seeded file.
    /// </summary>
    public const string DefaultThemeFileName = "WarmDark.json";

    /// <summary>The built-in themes; seeded to disk on first launch.</summary>
    private static readonly (string Stem, string Display, ColorThemeDefinition Palette)[] BuiltInThemes =
    [
        ("DefaultDark", "Default Dark", ColorThemePalettes.DefaultDark),
        ("DefaultLight", "Default Light", ColorThemePalettes.DefaultLight),
        ("WarmDark", "Warm Dark", ColorThemePalettes.WarmDark),
        ("WarmLight", "Warm Light", ColorThemePalettes.WarmLight),
        ("ArcticDawn", "Arctic Dawn", ColorThemePalettes.ArcticDawn),
        ("AyuDark", "Ayu Dark", ColorThemePalettes.AyuDark),
        ("CatppuccinMocha", "Catppuccin Mocha", ColorThemePalettes.CatppuccinMocha),
        ("Darcula", "Darcula", ColorThemePalettes.Darcula),
        ("Gruvbox", "Gruvbox", ColorThemePalettes.Gruvbox),
        ("Nord", "Nord", ColorThemePalettes.Nord),
        ("OneDarkPro", "One Dark Pro", ColorThemePalettes.OneDarkPro),
        ("OsakaJade", "Osaka Jade", ColorThemePalettes.OsakaJade),
        ("RosePine", "Rosé Pine", ColorThemePalettes.RosePine),
        ("ShadesOfPurple", "Shades of Purple", ColorThemePalettes.ShadesOfPurple),
        ("Synthwave84", "Synthwave '84", ColorThemePalettes.Synthwave84),
        ("Tokyonight", "Tokyonight", ColorThemePalettes.Tokyonight),
    ];

    /// <summary>
    /// Extracts every built-in theme to Themes/ that isn't there yet (existing
    /// files are never overwritten, so user edits survive).
    /// </summary>
    public static void ExtractDefaultThemes()
    {
        // One failing write ends the whole loop, so built-ins after it in the array are not seeded
        // on this run.
        try
        {
            Directory.CreateDirectory(TalrofenHelpers.AppThemesFolder);
            foreach (var (stem, name, palette) in BuiltInThemes)
            {
                var path = ThemePath(stem);
                // Existing files are skipped, never compared, so a changed built-in palette only
                // reaches disk once the user's file is deleted.
                if (File.Exists(path))
                    continue;

                var js = ColorThemeJson.FromDefinition(name, palette);
                File.WriteAllText(path, JsonSerializer.Serialize(js, JsonOptions));
            }
        }
        catch (Exception)
        {
            // non-fatal: a theme that fails to seed just won't show up.
        }
    }

    /// <summary>
    /// All themes: built-ins first (canonical order), then any other *.json in
    /// Themes/ sorted by file name.
    /// </summary>
    public static IReadOnlyList<ColorThemeJson> GetAllThemes()
    {
        var all = new List<ColorThemeJson>();
        // A built-in whose file is missing or fails to parse is left out of the list, not replaced
        // by its in-code palette.
        foreach (var (stem, _, _) in BuiltInThemes)
            if (TryLoad(ThemePath(stem)) is { } js)
                all.Add(js);

        if (Directory.Exists(TalrofenHelpers.AppThemesFolder))
        {
            var built = new HashSet<string>(BuiltInThemes.Select(t => t.Stem + ".json"), StringComparer.OrdinalIgnoreCase);
            foreach (var path in Directory.EnumerateFiles(TalrofenHelpers.AppThemesFolder, "*.json")
                                          .OrderBy(p => Path.GetFileName(p), StringComparer.OrdinalIgnoreCase))
            {
                // Built-in file names are skipped here because the first loop already added them
                // in canonical order; the set ignores case, so "nord.json" is skipped too.
                if (built.Contains(Path.GetFileName(path)))
                    continue;
                if (TryLoad(path) is { } js)
                    all.Add(js);
            }
        }
        return all;
    }

    /// <summary>Loads a theme's palette+visualiser from its file name. Falls back to WarmDark.</summary>
    public static ColorThemeDefinition LoadTheme(string fileName)
    {
        var path = Path.Combine(TalrofenHelpers.AppThemesFolder, fileName ?? DefaultThemeFileName);
        // A missing, unreadable or malformed file, or JSON that deserialises to null, yields
        // WarmDark rather than an error.
        return TryLoad(path)?.ToDefinition() ?? ColorThemePalettes.WarmDark;
    }

    // -- internals ----------------------------------------------------------

    private static string ThemePath(string stem) => Path.Combine(TalrofenHelpers.AppThemesFolder, stem + ".json");

    private static ColorThemeJson? TryLoad(string path)
    {
        try
        {
            if (!File.Exists(path)) return null;
            var js = JsonSerializer.Deserialize<ColorThemeJson>(File.ReadAllText(path), JsonOptions);
            if (js is null) return null;
            // FileName is overwritten from the path, so LoadTheme(js.FileName) always finds the
            // file the theme came from, even when the JSON member names another.
            js.FileName = Path.GetFileName(path); // trust the file, not the JSON member
            return js;
        }
        catch (Exception)
        {
            // Read, parse and IO failures all become null, so callers treat a bad file exactly
            // like an absent one.
            return null;
        }
    }

    private static readonly JsonSerializerOptions JsonOptions = new()
    {
        WriteIndented = true,
        DefaultIgnoreCondition = System.Text.Json.Serialization.JsonIgnoreCondition.Never,
    };
}
