/*
 * Holds theme key strings; unlike the other two, the warm dark key is a JSON file name.
 */
namespace Helium.Api.Models.Constants;

public class Theme
{
    public static string LightThemeKey = "theme-light";
    public static string DarkThemeKey = "theme-dark";
    public static string WarmDarkThemeKey = "WarmDark.json";
}
