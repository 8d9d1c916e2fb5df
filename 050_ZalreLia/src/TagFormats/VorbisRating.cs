/*
 * Splits a "prefix=number" rating string: the text before the first '=' goes to Email and the
 * number after it to Rating.
 */
using System;

namespace ZalreLia.TagFormats
{
    public class VorbisRating
    {
        public string Email;
        public int Rating;
        public void Populate(string data)
        {
            Rating = 0;
            var pos = data.IndexOf("=", StringComparison.Ordinal);
            // A leading '=' falls to the else branch. So "=5" yields an empty Email and Rating 0,
            // because "=5" does not parse.
            if (pos > 0)
            {
                Email = data.Substring(0, pos);
                var srating = data.Substring(pos + 1);
                // A failed parse leaves Rating at 0. For example, "a@b=x" gives Email "a@b" and
                // Rating 0.
                int.TryParse(srating, out Rating);
            }
            else
            {
                Email = string.Empty;
                int.TryParse(data, out Rating);
            }
        }
    }
}
