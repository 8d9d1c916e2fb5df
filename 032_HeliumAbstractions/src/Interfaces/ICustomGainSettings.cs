/*
 * Read-only settings for an external gain tool: the program, its track and album arguments, and a
 * HasCustomTool flag.
 */
namespace Helium.Abstractions.Interfaces
{
    public interface ICustomGainSettings
    {
        #region Properties

        string CustomGainApp { get; }

        string CustomGainArgsTrack { get; }

        string CustomGainArgsAlbum { get; }

        bool HasCustomTool { get; }

        #endregion
    }
}
