/*
 * Grouping fields for the label view; None is the only member.
 */
namespace Helium.Models
{
	public enum LabelViewGroupingFields {
		None
	}
}
