namespace Helium.App.Interfaces
{
	/// <summary>
	/// Common Settings interface
	/// </summary>
	public interface ICommonSettings
	{
		/// <summary>
		/// Calc BPM on track play event
		/// </summary>
		bool CalcBpmOnPlay { get; set; }
	}
}
