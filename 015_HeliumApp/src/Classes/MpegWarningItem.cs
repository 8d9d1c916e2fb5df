/*
 * Warning variant of MpegErrorItem that adds nothing to its base type.
 */
using Helium.App.Models;

namespace Helium.App.Classes
{
	public class MpegWarningItem : MpegErrorItem
	{
		public MpegWarningItem()
		{

		}
	}
}
