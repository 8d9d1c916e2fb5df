/*
 * Holds a description and content pair as two plain text properties.
 */
namespace ZalreLia.AudioFormats.Wma
{
    public class WmaText
    {
        public string Description { get; set; }

        public string Content { get; set; }
    }
}
