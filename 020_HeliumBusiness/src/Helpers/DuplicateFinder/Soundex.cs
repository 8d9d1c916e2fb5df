using System;
using System.Collections.Generic;
using System.Linq;

namespace Helium.Business.Helpers.DuplicateFinder
{
    /// <summary>
    /// Sound-alike comparison of titles and names, word by word: both texts must have the same
    /// number of words (black-listed words left out), numbers must be equal and the other words
    /// must share their Soundex code.
    /// </summary>
    public static class Soundex
    {
        private static readonly Phonix.Soundex Coder = new Phonix.Soundex();

        public static bool CompareStrings(string first, string second, List<string> blackList)
        {
            var firstWords = GetWords(first, blackList);
            var secondWords = GetWords(second, blackList);

            // Texts of black-listed words or signs only are compared as they are.
            if (firstWords.Count == 0 || secondWords.Count == 0)
                return string.Equals((first ?? string.Empty).Trim(), (second ?? string.Empty).Trim(), StringComparison.InvariantCultureIgnoreCase);

            if (firstWords.Count != secondWords.Count) return false;

            for (var i = 0; i < firstWords.Count; i++)
            {
                var a = firstWords[i];
                var b = secondWords[i];
                if (a.Any(char.IsDigit) || b.Any(char.IsDigit) || !a.Any(IsLatinLetter) || !b.Any(IsLatinLetter))
                {
                    if (a != b) return false;
                }
                else if (!Coder.IsSimilar(a, b))
                {
                    return false;
                }
            }

            return true;
        }

        /// <summary>
        /// Album titles are compared without a black list.
        /// </summary>
        public static bool CompareAlbumStrings(string first, string second)
        {
            return CompareStrings(first, second, null);
        }

        private static bool IsLatinLetter(char c) => (c >= 'A' && c <= 'Z') || (c >= 'a' && c <= 'z');

        private static List<string> GetWords(string text, List<string> blackList)
        {
            var words = new List<string>();
            if (string.IsNullOrEmpty(text)) return words;

            foreach (var raw in text.ToUpperInvariant().Split(new[] { ' ', '\t', '-', '_', '/', ',', '.', '(', ')', '[', ']', '&', '+', '\'', '"', ':', ';', '!', '?' }, StringSplitOptions.RemoveEmptyEntries))
            {
                if (blackList != null && blackList.Any(b => b.Trim() == raw)) continue;
                words.Add(raw);
            }

            return words;
        }
    }
}
