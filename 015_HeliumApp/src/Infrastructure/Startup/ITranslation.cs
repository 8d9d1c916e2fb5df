/*
 * Startup step that loads translations through a parameterless Init.
 */
namespace Helium.App.Infrastructure.Startup;

public interface ITranslation
{
    void Init();
}
