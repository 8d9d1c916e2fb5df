/*
 * Startup step that prepares the database through a parameterless, void Init.
 */
namespace Helium.App.Infrastructure.Startup;

public interface IEnsureDatabase
{
    void Init();
}
