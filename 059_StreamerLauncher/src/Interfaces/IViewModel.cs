namespace Streamer.Launcher.Interfaces
{
    /// <summary>
    /// Marks the classes ViewModelResolver hands to the views as their DataContext.
    /// </summary>
    public interface IViewModel
    {
    }
}
