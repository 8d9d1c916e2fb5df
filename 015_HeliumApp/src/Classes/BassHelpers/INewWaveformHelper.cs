/*
 * Exposes two settable properties: a mouse-over flag and a position string.
 */
namespace Helium.App.Classes.BassHelpers;

public interface INewWaveformHelper
{
    bool MouseOverWaveForm { get; set; }

    string MouseOverWaveformPosition { get; set; }
}
