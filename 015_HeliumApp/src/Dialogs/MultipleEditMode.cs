namespace Helium.App.Dialogs
{
	/// <summary>
	/// Multiple Edit Selection
	/// </summary>
	public enum MultipleEditMode
	{
		/// <summary>
		/// The explicit values keep the numeric mapping stable if members are reordered.
		/// </summary>
		Genre = 0,
		Label = 1
	}
}
