namespace Helium.Models
{
	/// <summary>
	/// Available picture view modes
	/// </summary>
	public enum ViewModes
	{
		/// <summary>
		/// Thumbs is 0, the default mode.
		/// </summary>
		Thumbs,
		Cards,
		Split,
		Flow
	}
}
