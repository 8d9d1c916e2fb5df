namespace Helium.App.Interfaces
{
	/// <summary>
	/// SelectFile
	/// </summary>
	public interface ISelectFile
	{
		/// <summary>
		/// Select File
		/// </summary>
		/// <param name="defaultPath"></param>
		string SelectFile(string defaultPath);
	}
}
