namespace Helium.Models
{
	/// <summary>
	/// Field Types for managing template
	/// </summary>
	public enum LabelTemplateFieldTypes
	{
		/// <summary>
		/// Text is 0, the default field type.
		/// </summary>
		Text,
		YearLink,
		Url,
		LabelLink,
	}
}
