/*
 * Loads key/value text from XML files into two static, case-insensitive dictionaries, one for the
 * default language and one for the active language, and looks keys up with optional formatting
 * suffixes. PopulateFromFile has to run for the active file before Translate returns real text;
 * until then Translate returns a marker string. Translate tries the active set first and falls
 * back to the default set, while TranslateDefault reads only the default set. Because the
 * dictionaries are static, every provider instance shares the data from the most recent load of
 * each kind. A key found in neither set comes back as "!zzz" followed by the key with any suffix
 * removed.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Xml.Linq;

namespace Helium.App.Infrastructure.Translation
{
    public class HeliumTranslationProvider : ITranslationProvider
    {
        /// <summary>
        /// Only one transform applies per lookup, chosen from the key's suffix.
        /// </summary>
        private enum TextTransforms
        {
            None,
            Upper,
            Lower,
            EndingColon,
            EndingDots
        }

        private class KeyValuePairHelper
        {
            public string Key { get; set; }

            public string Value { get; set; }
        }

        /// <summary>
        /// Null until a non-default file is loaded; Translate checks this before anything else.
        /// </summary>
        private static Dictionary<string, string> TranslationData { get; set; }

        private static Dictionary<string, string> DefaultTranslationData { get; set; }

        /// <summary>
        /// The chosen dictionary is replaced before the file is read, so earlier entries are
        /// dropped and a failing XDocument.Load leaves that set empty rather than stale.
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

            XDocument xDoc = XDocument.Load(filename);
            // Every descendant element named "data" yields a pair from its "name" attribute and
            // its "value" child element; a missing attribute or element becomes an empty string.
            IEnumerable<KeyValuePairHelper> keyValuePairs =
                xDoc.Root.Descendants("data").Select(c =>
                    new
                        KeyValuePairHelper
                    {
                        Key = c.Attribute("name")?.Value ?? string.Empty,
                        Value = c.Element("value")?.Value ?? string.Empty
                    });

            foreach (KeyValuePairHelper keyValuePair in keyValuePairs)
            {
                // Entries without a name are skipped, but an empty value is kept and translates to
                // an empty string. Later duplicates overwrite earlier ones, and keys differing
                // only in case, such as "OK" and "ok", collapse into one entry.
                if (string.IsNullOrEmpty(keyValuePair.Key)) continue;

                if (isDefault)
                {
                    DefaultTranslationData[keyValuePair.Key] = keyValuePair.Value;
                }
                else
                {
                    TranslationData[keyValuePair.Key] = keyValuePair.Value;
                }
            }
        }

        /// <summary>
        /// A fixed list of two cultures, independent of which files were loaded.
        /// </summary>
        public IEnumerable<CultureInfo> Languages => new List<CultureInfo> { new("sv-se"), new("en-en") };


        public string Translate(string key)
        {
            // Checked before the key, so a null key with nothing loaded still gives
            // "[no_translation]".
            if (TranslationData == null)
            {
                return "[no_translation]";
            }

            if (string.IsNullOrEmpty(key))
            {
                return "[null]";
            }

            // This is to deal with a work-around in the data grid export to excel module
            if (key.Equals("Export to Excel..."))
            {
                return key;
            }

            try
            {
                // The suffix checks run in a fixed order, each on the already stripped key, so the
                // last match sets the transform. For "Name_ENDINGDOTS_ASUPPER", _ASUPPER is
                // stripped first (Upper), then _ENDINGDOTS is stripped and EndingDots replaces
                // Upper, so "Name" is looked up and gets "..." appended without uppercasing.
                TextTransforms textTransform = TextTransforms.None;

                // Check if key has a suffix _ASUPPER
                const int UPPER_LENGTH = 8;
                // 8 is the length of "_ASUPPER"; the constants below likewise match their suffix
                // lengths.
                if (key.EndsWith("_ASUPPER"))
                {
                    textTransform = TextTransforms.Upper;
                    key = key.Substring(0, key.Length - UPPER_LENGTH);
                }

                // Check if key has a suffix _ASLOWER
                const int LOWER_LENGTH = 8;
                if (key.EndsWith("_ASLOWER"))
                {
                    textTransform = TextTransforms.Lower;
                    key = key.Substring(0, key.Length - LOWER_LENGTH);
                }

                // Check if key has a suffix _ENDINGCOLON
                const int ENDINGCOLON_LENGTH = 12;
                if (key.EndsWith("_ENDINGCOLON"))
                {
                    textTransform = TextTransforms.EndingColon;
                    key = key.Substring(0, key.Length - ENDINGCOLON_LENGTH);
                }

                // Check if key has a suffix _ENDINGDOTS
                const string ENDINGDOTS_SUFFIX = "_ENDINGDOTS";
                if (key.EndsWith("_ENDINGDOTS"))
                {
                    textTransform = TextTransforms.EndingDots;
                    key = key.Substring(0, key.Length - ENDINGDOTS_SUFFIX.Length);
                }

                // A key present in the active set is used as is, even when its value is empty; the
                // default set is only consulted on a miss.
                if (TranslationData.ContainsKey(key))
                {
                    string result = TranslationData[key];
                    switch (textTransform)
                    {
                        case TextTransforms.None:
                            return result;
                        case TextTransforms.Upper:
                            return result.ToUpperInvariant();
                        case TextTransforms.Lower:
                            return result.ToLowerInvariant();
                        case TextTransforms.EndingColon:
                            return result + ":";
                        case TextTransforms.EndingDots:
                            return result + "...";
                    }
                }
                else
                {
                    // If the default file was never loaded this dictionary is null, the lookup
                    // throws, and the catch below returns the "!zzz" form.
                    if (DefaultTranslationData.ContainsKey(key))
                    {
                        string result = DefaultTranslationData[key];
                        switch (textTransform)
                        {
                            case TextTransforms.None:
                                return result;
                            case TextTransforms.Upper:
                                return result.ToUpperInvariant();
                            case TextTransforms.Lower:
                                return result.ToLowerInvariant();
                            case TextTransforms.EndingColon:
                                return result + ":";
                            case TextTransforms.EndingDots:
                                return result + "...";
                        }
                    }
                }

                // For "Foo_ASUPPER" found in neither set the result is "!zzzFoo", because the
                // suffix was already stripped.
                return "!zzz" + key;
            }
            catch
            {
                // Any exception during lookup ends in the same "!zzz" form, built from the key as
                // stripped so far.
                return "!zzz" + key;
            }
        }

        /// <summary>
        /// Same suffix handling as Translate, but reads only the default set and has no special
        /// case for the export key.
        /// </summary>
        public string TranslateDefault(string key)
        {
            // A null key with no default data loaded gives "[no_default_translation]", because
            // this check comes first.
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
                TextTransforms textTransform = TextTransforms.None;

                // Check if key has a suffix _ASUPPER
                const int UPPER_LENGTH = 8;
                if (key.EndsWith("_ASUPPER"))
                {
                    textTransform = TextTransforms.Upper;
                    key = key.Substring(0, key.Length - UPPER_LENGTH);
                }

                // Check if key has a suffix _ASLOWER
                const int LOWER_LENGTH = 8;
                if (key.EndsWith("_ASLOWER"))
                {
                    textTransform = TextTransforms.Lower;
                    key = key.Substring(0, key.Length - LOWER_LENGTH);
                }

                // Check if key has a suffix _ENDINGCOLON
                const int ENDINGCOLON_LENGTH = 12;
                if (key.EndsWith("_ENDINGCOLON"))
                {
                    textTransform = TextTransforms.EndingColon;
                    key = key.Substring(0, key.Length - ENDINGCOLON_LENGTH);
                }

                // Check if key has a suffix _ENDINGDOTS
                const string ENDINGDOTS_SUFFIX = "_ENDINGDOTS";
                if (key.EndsWith("_ENDINGDOTS"))
                {
                    textTransform = TextTransforms.EndingDots;
                    key = key.Substring(0, key.Length - ENDINGDOTS_SUFFIX.Length);
                }

                if (DefaultTranslationData.ContainsKey(key))
                {
                    string original = DefaultTranslationData[key];
                    string transformed;

                    switch (textTransform)
                    {
                        case TextTransforms.None:
                            transformed = original;
                            break;
                        case TextTransforms.Upper:
                            transformed = original.ToUpperInvariant();
                            break;
                        case TextTransforms.Lower:
                            transformed = original.ToLowerInvariant();
                            break;
                        case TextTransforms.EndingColon:
                            transformed = original + ":";
                            break;
                        case TextTransforms.EndingDots:
                            transformed = original + "...";
                            break;
                        // Unreachable for the five defined transforms; keeps the value unchanged
                        // for any other enum value.
                        default:
                            transformed = original;
                            break;
                    }

                    return transformed;
                }

                return "!zzz" + key;
            }
            catch
            {
                return "!zzz" + key;
            }
        }
    }
}
