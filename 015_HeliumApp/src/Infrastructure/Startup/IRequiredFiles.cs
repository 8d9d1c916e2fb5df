/*
 * Startup check that verifies files, given a string array of arguments.
 */
namespace Helium.App.Infrastructure.Startup;

public interface IRequiredFiles
{
    void Verify(string[] arguments);
}
