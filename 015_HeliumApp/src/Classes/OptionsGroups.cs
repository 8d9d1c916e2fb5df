/*
 * Five option groups, numbered 0 to 4 by order, each labelled with its own name.
 */
using System.ComponentModel;

namespace Helium.App.Classes;

public enum OptionsGroups
{
		[Description("General")] General,
		[Description("Contents")] Contents,
		[Description("Visual")] Visual,
		[Description("Tools")] Tools,
		[Description("Online")] Online,
}
