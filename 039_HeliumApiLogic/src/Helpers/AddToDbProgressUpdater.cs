/*
 * Adapts progress reports into UpdateDbProgress objects passed to a callback supplied by the
 * caller.
 */
using Helium.Abstractions.Interfaces;
using Helium.Api.Models.Types.Progress;
using System;

namespace Helium.Api.Logic.Helpers
{
    public class AddToDbProgressUpdater : IProgressUpdater
    {
        private readonly Action<UpdateDbProgress> _progressCallback;
        public AddToDbProgressUpdater(Action<UpdateDbProgress> progressCallback)
        {
            _progressCallback = progressCallback;
        }

        public void UpdateUi(int currentProgress)
        {
            // Sends only the current value; total, maximum and description are left at their
            // defaults.
            _progressCallback(new UpdateDbProgress { 
                CurrentProgress = currentProgress
            });
        }

        public void UpdateUiMultipleSteps(int currentProgress, int currentMax, int step)
        {
            // Forwards with zero sub-values to the five-argument overload.
            UpdateUiMultipleSteps(currentProgress, currentMax, step, 0, 0);
        }

        public void UpdateUiMultipleSteps(int currentProgress, int currentMax, int step, int subValue, int subTotal)
        {
            var description = GetDescription(step);
            // Step is zero-based, so step 0 is reported as 1 of a fixed total of 15.
            _progressCallback(new UpdateDbProgress
            {
                CurrentProgress = currentProgress,
                CurrentMax = currentMax,
                TotalProgress = step + 1,
                TotalMax = 15,
                Description = description
            });
        }

        /// <summary>
        /// Step 0 is described as adding files; every other step, including negative values, as
        /// finalizing.
        /// </summary>
        public string GetDescription(int dalConstant)
        {
            if (dalConstant == 0)
                return "Adding files...";

            return "Finalizing add...";
        }
    }
}
