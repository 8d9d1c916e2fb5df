/*
 * Startup step for licensing, exposed as a single parameterless Init.
 */
namespace Helium.App.Infrastructure.Startup;

public interface ILicense
{
    void Init();
}
