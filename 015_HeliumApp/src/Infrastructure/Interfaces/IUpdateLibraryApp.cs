/*
 * Starts a library update synchronously; no task is returned to await.
 */
namespace Helium.App.Infrastructure.Interfaces;
public interface IUpdateLibraryApp
{
    void StartUpdateOperation();
}
