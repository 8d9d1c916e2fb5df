/*
 * Declares an equalizer contract: two parameterless setup calls, three operations taking a mixer
 * handle, and a preamp query returning a double.
 */
namespace Helium.App.Classes.BassHelpers;

public interface IBassEqualizerHandler
{
    void Initialize();

    void LoadSettings();

    void Apply(int mixerHandle);

    void Clear(int mixerHandle);

    void Update(int mixerHandle);

    double GetPreamp();
}
