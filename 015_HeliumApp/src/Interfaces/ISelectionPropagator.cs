using NeonScripting;

namespace Helium.App.Interfaces
{
	/// <summary>
	/// SelectionPropagator
	/// </summary>
	public interface ISelectionPropagator
	{
		/// <summary>
		/// MakeSameSelection
		/// </summary>
		void PerformProgrammaticSelect(int id);
	}
}
