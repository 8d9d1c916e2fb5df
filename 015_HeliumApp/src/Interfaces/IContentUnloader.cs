namespace Helium.App.Interfaces
{
	/// <summary>
	/// Content Unloading
	/// </summary>
	public interface IContentUnloader
	{
		/// <summary>
		/// Does a deep unload
		/// </summary>
		void UnloadContent();
	}
}
