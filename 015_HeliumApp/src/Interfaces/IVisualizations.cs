namespace Helium.App.Interfaces
{
	/// <summary>
	/// Visualization Content
	/// </summary>
	public interface IVisualizations
	{
		/// <summary>
		/// Rebind Visualizations
		/// </summary>
		void RebindVisualizations();
	}
}
