namespace Helium.App.Models.Types
{
    /// <summary>
    /// Saved size, position and state of a window, stored in HeliumGlobal.WindowStates by window
    /// class name.
    /// </summary>
    public class WindowStateHolder
    {
        public double Width { get; set; }
        public double Height { get; set; }
        public double Left { get; set; }
        public double Top { get; set; }
        public WindowState CurrentState { get; set; }
    }
}
