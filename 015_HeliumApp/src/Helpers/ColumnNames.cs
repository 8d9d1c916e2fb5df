/*
 * Holds ten static header strings that start as fixed English defaults. UpdateCustomNames replaces
 * all ten in one pass, using the shared HeliumGlobal instance for the user's names and a
 * translation for each blank one. The defaults stay in place until that method runs.
 */
using Helium.App.Models;

namespace Helium.App.Helpers;

/// <summary>
/// The header texts of the ten custom fields: the names the user gave them (HeliumGlobal.CustomFieldNameN),
/// else the translated "Custom N". UpdateCustomNames reads them again after the names are loaded or changed.
/// </summary>
public static class ColumnNames
{
    /// <summary>
    /// These literals apply only until UpdateCustomNames first runs; the setters are private, so
    /// only that method changes them.
    /// </summary>
    public static string Custom1 { get; private set; } = "Custom 1";
    public static string Custom2 { get; private set; } = "Custom 2";
    public static string Custom3 { get; private set; } = "Custom 3";
    public static string Custom4 { get; private set; } = "Custom 4";
    public static string Custom5 { get; private set; } = "Custom 5";
    public static string Custom6 { get; private set; } = "Custom 6";
    public static string Custom7 { get; private set; } = "Custom 7";
    public static string Custom8 { get; private set; } = "Custom 8";
    public static string Custom9 { get; private set; } = "Custom 9";
    public static string Custom10 { get; private set; } = "Custom 10";

    public static void UpdateCustomNames()
    {
        var global = HeliumGlobal.Instance;
        Custom1 = NameOf(global.CustomFieldName1, 1);
        Custom2 = NameOf(global.CustomFieldName2, 2);
        Custom3 = NameOf(global.CustomFieldName3, 3);
        Custom4 = NameOf(global.CustomFieldName4, 4);
        Custom5 = NameOf(global.CustomFieldName5, 5);
        Custom6 = NameOf(global.CustomFieldName6, 6);
        Custom7 = NameOf(global.CustomFieldName7, 7);
        Custom8 = NameOf(global.CustomFieldName8, 8);
        Custom9 = NameOf(global.CustomFieldName9, 9);
        Custom10 = NameOf(global.CustomFieldName10, 10);
    }

    /// <summary>
    /// Whitespace-only names count as unset, so for number 3 and a name of spaces the result is the
    /// translation of "te_custom3" in normal casing.
    /// </summary>
    private static string NameOf(string customName, int number)
    {
        return string.IsNullOrWhiteSpace(customName)
            ? TranslationHelper.GetString("te_custom" + number, StringCasing.Normal)
            : customName;
    }
}
