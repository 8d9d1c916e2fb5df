namespace Streamer.Launcher.Services
{
    /// <summary>
    /// Controls the Helium Streamer Windows service.
    /// </summary>
    public interface IWindowsService
    {
        void Start();
        void Stop();
        void Restart();
    }
}
