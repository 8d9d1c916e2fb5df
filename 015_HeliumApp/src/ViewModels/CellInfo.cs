namespace Helium.App.ViewModels
{
	/// <summary>
	/// CellInfo - For MultipleEdit Mode
	/// </summary>
	public struct CellInfo
	{
		/// <summary>
		/// Column name and row index together identify one edited cell.
		/// </summary>
		public string Column;
		public int Row;
	}
}
