namespace Helium.App.Interfaces
{
	/// <summary>
	/// Interfaces for functions on the PlayQueue page like move up/down
	/// </summary>
	public interface IPlayqueuePage
	{
		/// <summary>
		/// Move the selected item up
		/// </summary>
		void MoveSelectedUp();

		/// <summary>
		/// Move the selected item down
		/// </summary>
		void MoveSelectedDown();

		/// <summary>
		/// Play Track By selected index
		/// </summary>
		/// <param name="index"></param>
		void PlayTrackByIndex(int index);
	}
}
