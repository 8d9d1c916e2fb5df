namespace Helium.App.Dialogs
{
	/// <summary>
	/// LibraryManagement
	/// </summary>
	public interface ILibraryManagement
	{
		/// <summary>
		/// Show Progress
		/// </summary>
		void ShowProgress();
		/// <summary>
		/// Hide Progress
		/// </summary>
		void HideProgress();
		/// <summary>
		/// Update Progress
		/// </summary>
		/// <param name="text"></param>
		void UpdateProgress(string text);
	}
}
