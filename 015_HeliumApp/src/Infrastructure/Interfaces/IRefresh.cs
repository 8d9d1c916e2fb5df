/*
 * Single-method contract for anything whose data can be reloaded on demand.
 */
namespace Helium.App.Infrastructure.Interfaces;

public interface IRefresh
{
    void RefreshData();
}
