namespace Streamer.Launcher.Wpf.Interfaces
{
    /// <summary>
    /// A page whose view model is resolved again after a save, so it shows the stored settings.
    /// </summary>
    public interface IPage
    {
        void ReloadViewModel();
    }
}
