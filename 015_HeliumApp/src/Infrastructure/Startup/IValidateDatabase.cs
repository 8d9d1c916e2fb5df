/*
 * Startup step that validates the database through a parameterless Init.
 */
namespace Helium.App.Infrastructure.Startup;

public interface IValidateDatabase
{
    void Init();
}
