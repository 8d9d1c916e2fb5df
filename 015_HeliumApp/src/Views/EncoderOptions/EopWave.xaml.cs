/*
 * Mirrors the stored force-16-bit wave flag in a checkbox: Populate loads it, SaveSettings writes
 * it back.
 */
using System.Windows.Controls;
using Helium.App.Infrastructure.Bootstrapper;
using Helium.App.Types;

namespace Helium.App.Views.EncoderOptions;

public partial class EopWave : Page, IEncoderSettingsPage
{
    readonly Abstractions.Interfaces.IEncoderSettings _encoderSettings;

    public EopWave()
    {
        InitializeComponent();
        _encoderSettings = ServiceLocator.Instance.EncoderSettings;
    }

    public void Populate()
    {
        CbForce16bit.IsChecked = _encoderSettings.WaveForce16Bit;
    }

    public void SaveSettings()
    {
        // An indeterminate (null) checkbox state is saved as false.
        _encoderSettings.WaveForce16Bit = CbForce16bit.IsChecked.GetValueOrDefault();
    }
}
