/*
 * Exposes the current status bar text as a read-only string.
 */
namespace Helium.App.Infrastructure.Interfaces;

public interface IStatusbar
{
    string StatusbarText { get; }
}
