namespace Helium.App.Models.Types
{
    /// <summary>
    /// A right-sidebar tab in the user's tab order (HeliumGlobal.ActiveRsbTabOrder): which tab,
    /// its caption and whether it is shown.
    /// </summary>
    public class RsbCheckableItem
    {
        public RsbTabTypes Tag { get; set; }
        public string Text { get; set; }
        public bool IsEnabled { get; set; }
    }
}
