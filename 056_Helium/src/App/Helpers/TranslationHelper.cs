/*
 * Looks up UI text through the TranslationManager, either in the active language with optional
 * case conversion, or in the default language.
 */
using Helium.App.Infrastructure.Translation;

namespace Helium.App.Helpers;

public static class TranslationHelper
{
    public static string GetString(string key, StringCasing casing = StringCasing.Normal)
    {
        var val = TranslationManager.Instance.Translate(key);

        // A key with no translation returns the key with the prefix "zzz" instead of null.
        if (val is null)
            return "zzz" + key;

        // ToLower and ToUpper use the current culture, and a casing value not listed gives an
        // empty string.
        var retVal = casing switch
        {
            StringCasing.Normal => (string)val,
            StringCasing.Lower => ((string)val).ToLower(),
            StringCasing.Upper => ((string)val).ToUpper(),
            _ => string.Empty
        };

        return retVal;
    }

    public static string GetEnglishString(string key)
    {
        return TranslationManager.Instance.TranslateDefault(key);
    }
}
