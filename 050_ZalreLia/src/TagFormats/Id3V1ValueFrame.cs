/*
 * Numeric ID3v1 frame that adds nothing to its base value frame.
 */
namespace ZalreLia.TagFormats
{
    public class Id3V1ValueFrame:BaseValueFrame
    {
    }
}
