/*
 * Loads translation tables from XML files in which each data element has a name attribute and a
 * value child, then resolves keys against those tables. PopulateFromFile fills either the active
 * table or the default table. Both tables are static, so every instance shares them. Translate
 * looks in the active table first and falls back to the default table, while TranslateDefault uses
 * only the default table. Both methods accept a key suffix, which is stripped before lookup and
 * selects a text transform for the found value. Keys that are not found come back prefixed with a
 * marker instead of raising an error.
 */
using System.Xml.Linq;

namespace Helium.App.Infrastructure.Translation;

public class HeliumTranslationProvider : ITranslationProvider
{
    /// <summary>
    /// These are static, so a load through any instance replaces the table for all instances; each
    /// stays null until its matching PopulateFromFile call.
    /// </summary>
    private static Dictionary<string, string>? TranslationData { get; set; }
    private static Dictionary<string, string>? DefaultTranslationData { get; set; }

    /// <summary>
    /// Each call builds a fresh case-insensitive table, so entries from an earlier load of that
    /// slot are dropped, not merged. Entries with an empty or missing name are skipped, and a
    /// repeated name keeps its last value because the indexer overwrites.
    /// </summary>
    public void PopulateFromFile(string filename, bool isDefault)
    {
        if (isDefault)
        {
            DefaultTranslationData = new Dictionary<string, string>(StringComparer.CurrentCultureIgnoreCase);
        }
        else
        {
            TranslationData = new Dictionary<string, string>(StringComparer.CurrentCultureIgnoreCase);
        }
            
        // A data element with no value child yields an empty string, so a key can map to empty
        // text.
        var attributes = (from c in XDocument.Load(filename).Root?.Descendants("data") 
            select new KeyValuePairHelper
            {
                Key = c.Attribute("name")?.Value ?? string.Empty,
                Value = c.Element("value")?.Value ?? string.Empty
            }).ToList();

        foreach (var kvp in attributes)
        {
            if (!string.IsNullOrEmpty(kvp.Key))
            {
                if (isDefault)
                {
                    DefaultTranslationData![kvp.Key] = kvp.Value;    
                }
                else
                {
                    TranslationData![kvp.Key] = kvp.Value;
                }
            }
        }
    }

    public IEnumerable<System.Globalization.CultureInfo> Languages
        => [new("sv-se"), new("en-en")];

    public string Translate(string key)
    {
        if (TranslationData == null)
        {
            // This check comes before the key checks, so before any load even an empty key gets
            // this marker.
            return "[no_translation]";
        }

        if (string.IsNullOrEmpty(key))
        {
            return "[null]";
        }

        // This exact key skips both tables and is returned unchanged.
        if (key.Equals("Export to Excel..."))
        {
            return key;    
        }
        
        try
        {
            // Suffixes are tested in this order, and each match strips its text. If stripping
            // exposes another suffix later in the order, that later one sets the transform. For
            // example, "Save_ENDINGCOLON" becomes the key "Save" and returns its translation plus
            // a colon.
            var transform = TextTransforms.None;

            if (key.EndsWith("_ASUPPER"))
            {
                transform = TextTransforms.Upper;
                // 8 is the length of "_ASUPPER" and "_ASLOWER"; the 12 below is the length of
                // "_ENDINGCOLON".
                key = key.Substring(0, key.Length - 8);
            }

            if (key.EndsWith("_ASLOWER"))
            {
                transform = TextTransforms.Lower;
                key = key.Substring(0, key.Length - 8);
            }

            if (key.EndsWith("_ENDINGCOLON"))
            {
                transform = TextTransforms.EndingColon;
                key = key.Substring(0, key.Length - 12);
            }

            if (key.EndsWith("_ENDINGDOTS"))
            {
                transform = TextTransforms.EndingDots;
                key = key.Substring(0, key.Length - "_ENDINGDOTS".Length);
            }
                
            if (TranslationData.ContainsKey(key))
            {
                var value = TranslationData[key];

                switch (transform)
                {
                    case TextTransforms.None:
                        return value;

                    case TextTransforms.Upper:
                        return value.ToUpperInvariant();

                    case TextTransforms.Lower:
                        return value.ToLowerInvariant();

                    case TextTransforms.EndingColon:
                        return value + ":";

                    case TextTransforms.EndingDots:
                        return value + "...";
                }
            }
                
            // This is reached when the active table lacks the key. If the default table was never
            // loaded, this lookup throws and the catch returns the marker.
            if (DefaultTranslationData!.ContainsKey(key))
            {
                var value = DefaultTranslationData[key];

                switch (transform)
                {
                    case TextTransforms.None:
                        return value;

                    case TextTransforms.Upper:
                        return value.ToUpperInvariant();

                    case TextTransforms.Lower:
                        return value.ToLowerInvariant();

                    case TextTransforms.EndingColon:
                        return value + ":";

                    case TextTransforms.EndingDots:
                        return value + "...";
                }
            }
        }
        catch
        {
            // Any marker built after stripping contains the key without its suffix.
            return "!zzz" + key;
        }

        return "!zzz" + key;
    }

    public string TranslateDefault(string key)
    {
        if (DefaultTranslationData == null)
        {
            return "[no_default_translation]";
        }

        if (string.IsNullOrEmpty(key))
        {
            return "[null]";
        }
        
        try
        {
            var transform = TextTransforms.None;

            if (key.EndsWith("_ASUPPER"))
            {
                transform = TextTransforms.Upper;
                key = key.Substring(0, key.Length - 8);
            }

            if (key.EndsWith("_ASLOWER"))
            {
                transform = TextTransforms.Lower;
                key = key.Substring(0, key.Length - 8);
            }

            if (key.EndsWith("_ENDINGCOLON"))
            {
                transform = TextTransforms.EndingColon;
                key = key.Substring(0, key.Length - 12);
            }

            if (key.EndsWith("_ENDINGDOTS"))
            {
                transform = TextTransforms.EndingDots;
                key = key.Substring(0, key.Length - "_ENDINGDOTS".Length);
            }

            if (DefaultTranslationData.ContainsKey(key))
            {
                var value = DefaultTranslationData[key];

                return transform switch
                {
                    TextTransforms.None => value,
                    TextTransforms.Upper => value.ToUpperInvariant(),
                    TextTransforms.Lower => value.ToLowerInvariant(),
                    TextTransforms.EndingColon => value + ":",
                    TextTransforms.EndingDots => value + "...",
                    _ => value
                };
            }
        }
        catch
        {
            return "!zzz" + key;
        }

        return "!zzz" + key;
    }

    /// <summary>
    /// The transform is chosen from the key suffix and applied to the value found; case changes use
    /// the invariant culture.
    /// </summary>
    private enum TextTransforms
    {
        None,
        Upper,
        Lower,
        EndingColon,
        EndingDots
    }

    /// <summary>
    /// Holds one parsed data element until the loop filters it into a table.
    /// </summary>
    private class KeyValuePairHelper
    {
        public string Key { get; set; } = string.Empty;
        public string Value { get; set; } = string.Empty;
    }
}
