/*
 * Startup step with a parameterless Init that returns nothing.
 */
namespace Helium.App.Infrastructure.Startup;

public interface IAssemblyResolver
{
    void Init();
}
