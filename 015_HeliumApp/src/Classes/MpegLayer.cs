/*
 * Gives named numeric values to MPEG layer codes; only Reserved and Layer1 are defined.
 */
namespace Helium.App.Classes;

public enum MpegLayer
{
	Reserved = 0x00,
	Layer1 = 0x03
}
