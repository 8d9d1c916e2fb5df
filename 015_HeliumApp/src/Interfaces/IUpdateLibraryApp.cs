namespace Helium.App.Interfaces
{
	/// <summary>
	/// UpdateLibraryApp
	/// </summary>
	public interface IUpdateLibraryApp
	{
		/// <summary>
		/// StartUpdateOperation
		/// </summary>
		void StartUpdateOperation();
	}
}
