namespace Helium.App.Interfaces
{
	/// <summary>
	/// Refresh
	/// </summary>
	public interface IRefresh
	{
		/// <summary>
		/// Refresh the data
		/// </summary>
		void RefreshData();
	}
}
