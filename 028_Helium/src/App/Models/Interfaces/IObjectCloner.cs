/*
 * Contract for a generic Clone returning a value of the input's type.
 */
namespace Helium.App.Models.Interfaces
{
	public interface IObjectCloner
	{
		T Clone<T>(T obj);
	}
}
