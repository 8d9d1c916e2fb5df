namespace Helium.Models
{
	/// <summary>
	/// Field Types for managing template
	/// </summary>
	public enum AlbumTemplateFieldTypes
	{
		/// <summary>
		/// Text is 0, the default field type.
		/// </summary>
		Text,
		YearLink,
		ArtistLink,
		LabelLink,
	}
}
