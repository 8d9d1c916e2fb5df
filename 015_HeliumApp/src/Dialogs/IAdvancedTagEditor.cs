namespace Helium.App.Dialogs
{
	/// <summary>
	/// Advanced Tag Editor
	/// </summary>
	public interface IAdvancedTagEditor
	{
		/// <summary>
		/// Update BPM
		/// </summary>
		/// <param name="bpm"></param>
		void UpdateBpm(int bpm);

		/// <summary>
		/// Update Initial Key
		/// </summary>
		/// <param name="key"></param>
		void UpdateInitialKey(string key);
	}
}
