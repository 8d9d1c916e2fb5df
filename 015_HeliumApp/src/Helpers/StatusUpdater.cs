/*
 * Reports the pending-job count and clears the status bar by publishing UpdateStatusEvent or
 * ClearStatusEvent through the service locator's event aggregator.
 */
using Helium.App.Infrastructure.Bootstrapper;
using Helium.App.Infrastructure.Events;
using Helium.App.Models.Interfaces;

namespace Helium.App.Helpers;

public class StatusUpdater : IStatusUpdater
{
    public void UpdateStatusBar(int total)
    {
        // Fills the translated "PendingJobs" format string with total, and also keeps the raw
        // count in Value.
        var message = new UpdateStatusEvent() { Status = string.Format(TranslationHelper.GetString("PendingJobs", StringCasing.Normal), total), Value = total };
        ServiceLocator.Instance.EventAggregator.Publish(message);
    }

    public void ClearStatusBar()
    {
        ServiceLocator.Instance.EventAggregator.Publish(new ClearStatusEvent());
    }
}
