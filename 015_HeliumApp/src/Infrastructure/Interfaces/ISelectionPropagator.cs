/*
 * Selects an item in code by its integer id.
 */
namespace Helium.App.Infrastructure.Interfaces;

public interface ISelectionPropagator
{
    void PerformProgrammaticSelect(int id);
}
