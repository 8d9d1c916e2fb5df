/*
 * Returns a chosen file path as a string, given defaultPath as the starting point.
 */
namespace Helium.App.Infrastructure.Interfaces;

public interface ISelectFile
{
    string SelectFile(string defaultPath);
}
