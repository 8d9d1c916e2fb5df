/*
 * Keeps two static string tables, one for the active language and one default, filled from XML
 * files whose data elements carry a name attribute and a value child. Translate looks a key up in
 * the active table and falls back to the default table, while TranslateDefault reads only the
 * default table. Both first strip formatting suffixes from the key, then apply the matching case
 * change or ending to the text they find. PopulateFromFile must fill the active table before
 * Translate returns anything but a marker, and a key found in neither table comes back prefixed
 * with "!zzz".
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Resources;
using System.Xml.Linq;

namespace Helium.App.Infrastructure.Translation {
    public class HeliumTranslationProvider : ITranslationProvider {
        /// <summary>
        /// Carries one name/value pair out of the XML query before it is copied into a table.
        /// </summary>
        private class KeyValuePairHelper {
            public string Key { get; set; }

            public string Value { get; set; }
        }

        /// <summary>
        /// Static, so every provider instance shares the same active-language table; it stays null
        /// until PopulateFromFile runs with isDefault false.
        /// </summary>
        private static Dictionary<string, string> TranslationData { get; set; }
        /// <summary>
        /// Fallback table, likewise shared by all instances and null until PopulateFromFile runs
        /// with isDefault true.
        /// </summary>
        private static Dictionary<string, string> DefaultTranslationData { get; set; }

        /// <summary>
        /// Each call swaps in a fresh dictionary before loading, so entries from an earlier file
        /// for the same table are dropped, and if XDocument.Load throws the table is left empty
        /// rather than null.
        /// </summary>
        public void PopulateFromFile(string filename, bool isDefault) {
            if (isDefault) {
                // Keys compare ignoring case under the current culture, so "Save" and "SAVE" find
                // the same entry.
                DefaultTranslationData = new Dictionary<string, string>(StringComparer.CurrentCultureIgnoreCase);
            }
            else {
                TranslationData = new Dictionary<string, string>(StringComparer.CurrentCultureIgnoreCase);
            }
            var data = XDocument.Load(filename);
            // An entry without a name attribute gets an empty key and is skipped below; a missing
            // value element stores an empty string.
            var dataStrings = from c in data.Root.Descendants("data")
                              select new KeyValuePairHelper {
                                  Key = c.Attribute("name")?.Value ?? string.Empty,
                                  Value = c.Element("value")?.Value ?? string.Empty
                              };

            foreach (var entry in dataStrings) {
                if (!String.IsNullOrEmpty(entry.Key)) {
                    if (isDefault) {
                        // Indexer assignment means a repeated name keeps the last value in file
                        // order instead of throwing.
                        DefaultTranslationData[entry.Key] = entry.Value;
                    }
                    else {
                        TranslationData[entry.Key] = entry.Value;
                    }
                }
            }
        }

        /// <summary>
        /// Builds a new list with the same two fixed cultures on every read.
        /// </summary>
        public IEnumerable<CultureInfo> Languages {
            get {
                return new List<CultureInfo> {
                    new CultureInfo("sv-se"),
                    new CultureInfo("en-en")
                };
            }

        }

        /// <summary>
        /// Formatting applied to a found translation, chosen by a suffix on the key.
        /// </summary>
        private enum TextTransforms {
            None,
            Upper,
            Lower,
            EndingColon,
            EndingDots
        }

        public string Translate(string key) {
            // Checked before the key, so an unloaded active table takes precedence over an empty
            // key.
            if (TranslationData == null)
                return "[no_translation]";

            if (String.IsNullOrEmpty(key))
                return "[null]";

            // This exact key, compared ordinally, skips lookup and comes back unchanged.
            if (key.Equals("Export to Excel...")) {
                return key;
            }

            try {
                // The suffix checks run in this order and each strips its own suffix, so only the
                // last match sets the transform: "Save_ENDINGCOLON_ASUPPER" first drops _ASUPPER,
                // then _ENDINGCOLON, leaving "Save" with EndingColon, while
                // "Save_ASUPPER_ENDINGCOLON" leaves "Save_ASUPPER" because _ASUPPER is not at the
                // end when it is checked.
                var t = TextTransforms.None;

                if (key.EndsWith("_ASUPPER")) {
                    t = TextTransforms.Upper;
                    // 8 is the length of "_ASUPPER", as it is of "_ASLOWER" below.
                    key = key.Substring(0, key.Length - 8);
                }

                if (key.EndsWith("_ASLOWER")) {
                    t = TextTransforms.Lower;
                    key = key.Substring(0, key.Length - 8);
                }

                if (key.EndsWith("_ENDINGCOLON")) {
                    t = TextTransforms.EndingColon;
                    key = key.Substring(0, key.Length - "_ENDINGCOLON".Length);
                }

                if (key.EndsWith("_ENDINGDOTS")) {
                    t = TextTransforms.EndingDots;
                    key = key.Substring(0, key.Length - "_ENDINGDOTS".Length);
                }

                // The active table is tried first; on a miss the default table is tried with the
                // same transform.
                if (TranslationData.ContainsKey(key)) {
                    var translatedString = TranslationData[key];
                    switch (t) {
                        case TextTransforms.None:
                            return translatedString;
                        case TextTransforms.Upper:
                            return translatedString.ToUpperInvariant();
                        case TextTransforms.Lower:
                            return translatedString.ToLowerInvariant();
                        case TextTransforms.EndingColon:
                            return translatedString + ":";
                        case TextTransforms.EndingDots:
                            return translatedString + "...";
                    }
                }
                else if (DefaultTranslationData.ContainsKey(key)) {
                    var translatedString = DefaultTranslationData[key];
                    switch (t) {
                        case TextTransforms.None:
                            return translatedString;
                        case TextTransforms.Upper:
                            return translatedString.ToUpperInvariant();
                        case TextTransforms.Lower:
                            return translatedString.ToLowerInvariant();
                        case TextTransforms.EndingColon:
                            return translatedString + ":";
                        case TextTransforms.EndingDots:
                            return translatedString + "...";
                    }

                }

                // Reached when neither table holds the stripped key, for example a missing
                // "Cancel_ASUPPER" gives "!zzzCancel".
                return "!zzz" + key;
            }
            catch {
                // Any exception, including a null default table when the active table lacks the
                // key, returns the same marker built from the key as stripped so far.
                return "!zzz" + key;
            }
        }

        /// <summary>
        /// Same suffix handling as Translate but reads only the default table, so it works before
        /// any active language is loaded.
        /// </summary>
        public string TranslateDefault(string key) {
            if (DefaultTranslationData == null)
                return "[no_default_translation]";

            if (string.IsNullOrEmpty(key))
                return "[null]";

            try {
                var t = TextTransforms.None;

                if (key.EndsWith("_ASUPPER")) {
                    t = TextTransforms.Upper;
                    key = key.Substring(0, key.Length - 8);
                }

                if (key.EndsWith("_ASLOWER")) {
                    t = TextTransforms.Lower;
                    key = key.Substring(0, key.Length - 8);
                }

                if (key.EndsWith("_ENDINGCOLON")) {
                    t = TextTransforms.EndingColon;
                    key = key.Substring(0, key.Length - "_ENDINGCOLON".Length);
                }

                if (key.EndsWith("_ENDINGDOTS")) {
                    t = TextTransforms.EndingDots;
                    key = key.Substring(0, key.Length - "_ENDINGDOTS".Length);
                }

                if (DefaultTranslationData.ContainsKey(key)) {
                    var translatedString = DefaultTranslationData[key];
                    // The discard arm returns the text unchanged, the same as None.
                    return t switch {
                        TextTransforms.None => translatedString,
                        TextTransforms.Upper => translatedString.ToUpperInvariant(),
                        TextTransforms.Lower => translatedString.ToLowerInvariant(),
                        TextTransforms.EndingColon => translatedString + ":",
                        TextTransforms.EndingDots => translatedString + "...",
                        _ => translatedString,
                    };
                }

                return "!zzz" + key;
            }
            catch {
                return "!zzz" + key;
            }
        }
    }
}
