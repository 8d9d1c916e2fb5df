/*
 * Declares a host contract with only two calls, Start and Stop.
 */
namespace Helium.App.ViewModels;

public interface IApiHost
{
	void Start();
	void Stop();
}
