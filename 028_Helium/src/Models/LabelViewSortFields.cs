/*
 * Columns the label view can sort by, with None as zero default.
 */
namespace Helium.Models
{
	public enum LabelViewSortFields {
		None,
		LabelName,
		Country,
		FormedBornYear,
		DisabandedDiedYear
	}
}
