/*
 * Serialises one Lyrics3 v2 field: the key as ASCII, a five-digit zero-padded length, then the
 * content cut to the format's maximum length.
 */
using System.IO;
using System.Text;
using System.Linq;

namespace ZalreLia.TagFormats.Lyrics3
{
    public class Lyrics3Frame
    {
        public string Key { get; set; }
        public string Content { get; set; }

        public void SaveToStream(Stream stream)
        {
            byte[] keyBytes = new byte[Key.Length];

            keyBytes = Encoding.ASCII.GetBytes(Key);
            stream.Write(keyBytes, 0, keyBytes.Length);

            string dataToUse = Content;
            if (Content.Length > Lyrics3Constants.LYRICS3_FRAME_MAX_LENGTH) dataToUse = Content.Substring(0, Lyrics3Constants.LYRICS3_FRAME_MAX_LENGTH);

            int character = 0;
            var dataBytes = Encoding.ASCII.GetBytes(dataToUse);

            // A leading '?' is never written, and the length counts it out: content "?abc" is
            // written as size "00003" followed by "abc".
            if (dataBytes.Length != 0 && dataBytes[0] == '?') character = 1;

            // The character length equals the ASCII byte count, since ASCII encoding gives one
            // byte per character.
            string sizeString = ImTagHelpers.ZeroPadString(dataToUse.Length - character, 5);
            var sizeBytes = Encoding.ASCII.GetBytes(sizeString);

            stream.Write(sizeBytes, 0, sizeBytes.Length);

            dataBytes = Encoding.ASCII.GetBytes(dataToUse);

            if (dataBytes.Length != 0 && dataBytes[0] == '?')
            {
                var data = dataBytes.Skip(1).Take(dataBytes.Length - 1).ToArray();
                stream.Write(data, 0, data.Length);
            }
            else
                stream.Write(dataBytes, 0, dataBytes.Length);
        }
    }
}
