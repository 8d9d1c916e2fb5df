// Stand-in for Phonix: Soundex, the American Soundex code of each text and whether all texts share
// it. The code is the first letter followed by three digits for the consonants after it
// (b f p v = 1; c g j k q s x z = 2; d t = 3; l = 4; m n = 5; r = 6); letters with the same digit
// in a row, or separated only by h or w, count once; vowels (and y) separate them; the code is
// padded with 0. Everything but the letters a to z is skipped, so "Mc Cartney" and "McCartney"
// compare equal. A text without letters has the empty code.
using System.Text;

namespace Phonix
{
    public class Soundex
    {
        private const string Digits = "01230120022455012623010202"; // a..z

        /// <summary>True when every text has the same Soundex code (no texts, or one, is true).</summary>
        public bool IsSimilar(params string[] words)
        {
            string first = null;
            foreach (string word in words)
            {
                string key = Code(word);
                if (first == null)
                {
                    first = key;
                }
                else if (key != first)
                {
                    return false;
                }
            }

            return true;
        }

        private static string Code(string word)
        {
            var key = new StringBuilder(4);
            char last = '\0';
            foreach (char raw in word ?? string.Empty)
            {
                char c = char.ToLowerInvariant(raw);
                if (c < 'a' || c > 'z')
                {
                    continue;
                }

                char digit = Digits[c - 'a'];
                if (key.Length == 0)
                {
                    key.Append(char.ToUpperInvariant(c));
                    last = digit;
                    continue;
                }

                if (c == 'h' || c == 'w')
                {
                    continue;
                }

                if (digit == '0')
                {
                    last = '0';
                    continue;
                }

                if (digit != last)
                {
                    key.Append(digit);
                    if (key.Length == 4)
                    {
                        break;
                    }
                }

                last = digit;
            }

            return key.Length == 0 ? string.Empty : key.ToString().PadRight(4, '0');
        }
    }
}
