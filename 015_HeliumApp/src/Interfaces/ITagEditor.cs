namespace Helium.App.Interfaces
{
	/// <summary>
	/// Track Editor Interface
	/// </summary>
	public interface ITagEditor
	{
		/// <summary>
		/// Cancel BPM calculation for this app
		/// </summary>
		void CancelBpmCalculation();
	}
}
