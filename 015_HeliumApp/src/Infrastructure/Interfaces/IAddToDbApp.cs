/*
 * Add operation contract with an awaitable start and a synchronous Close.
 */
using System.Threading.Tasks;

namespace Helium.App.Infrastructure.Interfaces;

public interface IAddToDbApp
{
    Task StartAddOperation();
    void Close();
}
