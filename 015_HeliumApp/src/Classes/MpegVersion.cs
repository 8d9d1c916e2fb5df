/*
 * Gives named numeric values to the four MPEG version codes, 0 through 3.
 */
namespace Helium.App.Classes;

public enum MpegVersion
{
	Mpeg25 = 0x00,
	MpegReserved = 0x01,
	Mpeg2 = 0x02,
	Mpeg1 = 0x03
}
