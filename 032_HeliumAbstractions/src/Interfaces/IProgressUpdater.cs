/*
 * Reports progress as one value, or per step with optional sub-progress.
 */
namespace Helium.Abstractions.Interfaces
{
    public interface IProgressUpdater
    {
        void UpdateUi(int value);
        void UpdateUiMultipleSteps(int value, int totalSteps, int currentStep, int subValue = 0, int subTotal = 0);
    }
}
