/*
 * Startup step that sets up update-check listening through Init.
 */
namespace Helium.App.Infrastructure.Startup;

public interface IUpdateCheckListener
{
    void Init();
}
