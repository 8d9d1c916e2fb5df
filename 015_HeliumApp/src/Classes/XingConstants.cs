/*
 * Bit flags 1, 2, 4 and 8 combine by OR, e.g. frames plus TOC gives 5.
 */
namespace Helium.App.Classes;

public static class XingConstants
{
    public const byte FRAMES_FLAG = 1;
    public const byte BYTES_FLAG = 2;
    public const byte TOC_FLAG = 4;
    public const byte VBR_SCALE_FLAG = 8;
    public const int DEFAULT_SCALE_FAC = 48;
}
