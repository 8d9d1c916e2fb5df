namespace Helium.App.Infrastructure.Events
{
    /// <summary>
    /// Event to update the default status text on the greybar
    /// </summary>
    public class UpdateStatusEvent : BaseEvent
    {
        /// <summary>
        /// Status text for the status bar; Value is a number sent along with it.
        /// </summary>
        public string Status { get; set; }
        public int Value { get; set; }
    }
}
