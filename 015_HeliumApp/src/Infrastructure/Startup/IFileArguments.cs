/*
 * Startup step whose Init receives a string array of arguments.
 */
namespace Helium.App.Infrastructure.Startup;

public interface IFileArguments
{
    void Init(string[] arguments);
}
