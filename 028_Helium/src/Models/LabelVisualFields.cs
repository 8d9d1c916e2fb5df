/*
 * Label fields available for display, with None as the zero default.
 */
namespace Helium.Models
{
	public enum LabelVisualFields {
		None,
		LabelName,
		Country,
		FormedBornYear,
		DisabandedDiedYear,
		LabelUrl,
		ContactInfo,
		ParentLabel
	}
}
