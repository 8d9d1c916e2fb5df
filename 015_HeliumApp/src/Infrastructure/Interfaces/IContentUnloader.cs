/*
 * Single-method contract for objects that can release their loaded content.
 */
namespace Helium.App.Infrastructure.Interfaces;

public interface IContentUnloader
{
    void UnloadContent();
}
