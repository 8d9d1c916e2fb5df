namespace Helium.App.Interfaces
{
	/// <summary>
	/// Interface for the track list inside the music explorer
	/// </summary>
	public interface IMusicExplorerTrackList
	{
		/// <summary>
		/// Update the Item Source
		/// </summary>
		/// <param name="newSource"></param>
		void UpdateItemSource(object newSource);
	}
}
