namespace Helium.App.Dialogs
{
	/// <summary>
	/// Connection Management
	/// </summary>
	public interface IConnectionManagement
	{
		/// <summary>
		/// Show Progress
		/// </summary>
		void ShowProgress();
		/// <summary>
		/// Hide Progress
		/// </summary>
		void HideProgress();
	}
}
