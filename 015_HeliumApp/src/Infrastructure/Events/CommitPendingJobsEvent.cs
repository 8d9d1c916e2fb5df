namespace Helium.App.Infrastructure.Events
{
    /// <summary>
    /// Events used to execute crucial SaveChanges before process termination
    /// </summary>
    public class CommitPendingJobsEvent : BaseEvent
    {
        /// <summary>
        /// When true, handlers should also wait for asynchronous saves to finish before returning.
        /// </summary>
        public bool WaitForAsync { get; set; }
    }
}
