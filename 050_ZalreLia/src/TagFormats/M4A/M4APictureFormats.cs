/*
 * Gives the two picture formats fixed numeric codes, 13 and 14.
 */
namespace ZalreLia.TagFormats.M4A
{
    public enum M4APictureFormats
    {
        JPEG = 13,
        PNG = 14
    }

}
