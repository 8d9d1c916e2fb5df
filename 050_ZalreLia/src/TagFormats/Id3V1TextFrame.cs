/*
 * Normalises ID3v1 text before storing it: null becomes empty, and NUL padding and trailing
 * whitespace are removed.
 */
namespace ZalreLia.TagFormats
{
    public class Id3V1TextFrame : BaseTextFrame
    {
        public  override void SetContent(string content)
        {
            if (content == null) base.SetContent(string.Empty);
            else base.SetContent(content.Replace("\0", "").TrimEnd());

        }
    }
}
