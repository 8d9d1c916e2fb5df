using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using Helium.App.Helpers;
using Helium.App.Languages;

namespace Helium.App.Classes;

/// <summary>
/// The tag editor's field tags ("TE_ALBUM_ARTIST_SORT_ORDER") and the names the editors show for them: the text of
/// the translation key that spells the field without the prefix and underscores ("AlbumArtistSortOrder").
/// </summary>
public static class TagEditorConstants
{
    private const string Prefix = "TE_";

    private static readonly Lazy<List<string>> TranslationKeys = new(() =>
        Translation.ResourceManager.GetResourceSet(CultureInfo.InvariantCulture, true, true)?
            .Cast<DictionaryEntry>().Select(x => (string)x.Key).ToList() ?? new List<string>());

    /// <summary>The field's translated name; the field name itself when no translation key spells it.</summary>
    public static string GetControlName(string tag)
    {
        if (string.IsNullOrEmpty(tag)) return string.Empty;
        var name = tag.StartsWith(Prefix, StringComparison.Ordinal) ? tag[Prefix.Length..] : tag;
        var compact = name.Replace("_", string.Empty);
        var key = TranslationKeys.Value.FirstOrDefault(x => x.Equals(compact, StringComparison.OrdinalIgnoreCase));
        return key == null ? name : TranslationHelper.GetString(key);
    }
}
