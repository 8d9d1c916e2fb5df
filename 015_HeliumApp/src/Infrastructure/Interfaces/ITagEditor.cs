/*
 * Tag editor contract whose only member cancels a BPM calculation.
 */
namespace Helium.App.Infrastructure.Interfaces;

public interface ITagEditor
{
    void CancelBpmCalculation();
}
