using Helium.Abstractions.Interfaces.WordReplacerCapitalizer;
using System.Reflection;

namespace Helium.FilenameToTag
{
    /// <summary>
    /// Clean-up passes over every public read/write string property of ResultSet not marked
    /// ReflectionIgnore. Null and empty values are always left untouched.
    /// </summary>
    public static class ResultSetExtensions
    {
        /// <summary>
        /// Each prefix is tested against the original value, not the already-shortened one, so when
        /// several match the last one applied wins. With prefixes ["The ", "Th"], "The Band"
        /// becomes "e Band".
        /// </summary>
        public static void RemovePrefixesFromStrings(this ResultSet obj, IEnumerable<string> prefixes)
        {
            // If no prefixes, nothing to do
            if (!prefixes.Any()) return;

            // Use reflection to get all properties of type string
            var stringProperties = typeof(ResultSet).GetProperties(BindingFlags.Instance | BindingFlags.Public)
                                                      .Where(p => p.PropertyType == typeof(string) && p.CanRead && p.CanWrite)
                                                      .Where(p => !Attribute.IsDefined(p, typeof(ReflectionIgnoreAttribute)));

            // Iterate over each string property and remove the prefixes
            foreach (var property in stringProperties)
            {
                var value = (string)property.GetValue(obj);
                if (!string.IsNullOrEmpty(value))
                {
                    foreach (var prefix in prefixes)
                    {
                        // Ordinal, case-insensitive: "the " also strips "THE ".
                        if (!string.IsNullOrEmpty(prefix) && value.StartsWith(prefix, StringComparison.OrdinalIgnoreCase))
                        {
                            property.SetValue(obj, value.Substring(prefix.Length));
                        }
                    }
                }
            }
        }
        /// <summary>
        /// Removals build on each other, so later words see the result of earlier ones. Every
        /// occurrence is removed, including inside other words: removing "mix" turns "Remix" into
        /// "Re". Spaces left behind are not collapsed; TrimAll only trims the ends.
        /// </summary>
        public static void RemoveWordsFromStrings(this ResultSet obj, IEnumerable<string> words)
        {
            // If no words, nothing to do
            if (!words.Any()) return;

            // Use reflection to get all properties of type string
            var stringProperties = typeof(ResultSet).GetProperties(BindingFlags.Instance | BindingFlags.Public)
                                                      .Where(p => p.PropertyType == typeof(string) && p.CanRead && p.CanWrite)
                                                      .Where(p => !Attribute.IsDefined(p, typeof(ReflectionIgnoreAttribute)));

            // Iterate over each string property and remove the words
            foreach (var property in stringProperties)
            {
                var value = (string)property.GetValue(obj);
                if (!string.IsNullOrEmpty(value))
                {
                    var newValue = value;
                    foreach (var word in words)
                    {
                        if (!string.IsNullOrEmpty(word) && newValue.Contains(word, StringComparison.OrdinalIgnoreCase))
                        {
                            newValue = newValue.Replace(word, string.Empty, StringComparison.CurrentCultureIgnoreCase);
                            property.SetValue(obj, newValue);
                        }
                    }
                }
            }
        }
        /// <summary>
        /// As with prefixes, each suffix is tested against the original value, and the last
        /// matching one wins. Suffix "Edit" turns "Radio Edit" into "Radio ", with the space kept.
        /// </summary>
        public static void RemoveSuffixesFromStrings(this ResultSet obj, IEnumerable<string> suffixes)
        {   // If no suffixes, nothing to do
            if (!suffixes.Any()) return;
            // Use reflection to get all properties of type string
            var stringProperties = typeof(ResultSet).GetProperties(BindingFlags.Instance | BindingFlags.Public)
                                                      .Where(p => p.PropertyType == typeof(string) && p.CanRead && p.CanWrite)
                                                      .Where(p => !Attribute.IsDefined(p, typeof(ReflectionIgnoreAttribute)));
            // Iterate over each string property and remove the suffixes
            foreach (var property in stringProperties)
            {
                var value = (string)property.GetValue(obj);
                if (!string.IsNullOrEmpty(value))
                {
                    foreach (var suffix in suffixes)
                    {
                        if (!string.IsNullOrEmpty(suffix) && value.EndsWith(suffix, StringComparison.OrdinalIgnoreCase))
                        {
                            // Drops the last suffix.Length characters. EndsWith above guarantees
                            // the value is at least that long.
                            property.SetValue(obj, value[..^suffix.Length]);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Only leading and trailing whitespace is removed; inner runs of spaces stay.
        /// </summary>
        public static void TrimAll(this ResultSet obj)
        {
            // Use reflection to get all properties of type string
            var stringProperties = typeof(ResultSet).GetProperties(BindingFlags.Instance | BindingFlags.Public)
                                                      .Where(p => p.PropertyType == typeof(string) && p.CanRead && p.CanWrite)
                                                      .Where(p => !Attribute.IsDefined(p, typeof(ReflectionIgnoreAttribute)));

            // Iterate over each string property and trim it
            foreach (var property in stringProperties)
            {
                var value = (string)property.GetValue(obj);
                if (!string.IsNullOrEmpty(value))
                {
                    property.SetValue(obj, value.Trim());
                }
            }
        }
        /// <summary>
        /// Applies Word capitalization to every non-empty string field, track numbers and years
        /// included.
        /// </summary>
        public static void CapitalizeData(this ResultSet obj, IWordReplacerCapitalizer capitalizer)
        {
            // Use reflection to get all properties of type string
            var stringProperties = typeof(ResultSet).GetProperties(BindingFlags.Instance | BindingFlags.Public)
                                                      .Where(p => p.PropertyType == typeof(string) && p.CanRead && p.CanWrite)
                                                      .Where(p => !Attribute.IsDefined(p, typeof(ReflectionIgnoreAttribute)));

            // Iterate over each string property and capitalize it
            foreach (var property in stringProperties)
            {
                var value = (string)property.GetValue(obj);
                if (!string.IsNullOrEmpty(value))
                {
                    property.SetValue(obj, capitalizer.Process(value, Abstractions.Types.CapitalizationType.Word));
                }
            }
        }

    }
}
