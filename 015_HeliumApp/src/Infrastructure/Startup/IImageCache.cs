/*
 * Startup step that sets up the image cache through a parameterless Init.
 */
namespace Helium.App.Infrastructure.Startup;

public interface IImageCache
{
    void Init();
}
