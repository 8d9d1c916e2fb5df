using System.Threading.Tasks;

namespace Helium.App.Interfaces
{
	/// <summary>
	/// Add To Database application interface
	/// </summary>
	public interface IAddToDbApp
	{
		/// <summary>
		/// StartAddOperation
		/// </summary>
		/// <returns></returns>
		Task StartAddOperation();
		/// <summary>
		/// Stop Application
		/// </summary>
		void Close();
	}
}
