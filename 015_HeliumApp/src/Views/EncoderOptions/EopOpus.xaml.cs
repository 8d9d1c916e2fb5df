/*
 * Shows and stores the Opus bitrate and mode choices as combo box indices, with option lists and
 * saved values from the shared encoder settings service.
 */
using System.Windows.Controls;
using Helium.App.Infrastructure.Bootstrapper;
using Helium.App.Types;

namespace Helium.App.Views.EncoderOptions;

public partial class EopOpus : Page, IEncoderSettingsPage
{
    readonly Abstractions.Interfaces.IEncoderSettings _encoderSettings;

    public EopOpus()
    {
        InitializeComponent();

        _encoderSettings = ServiceLocator.Instance.EncoderSettings;

        BitrateCombo.ItemsSource = _encoderSettings.OpusBitrateList;
        ModeCombo.ItemsSource = _encoderSettings.OpusModeList;
    }

    public void Populate()
    {
        // Indices refer to the lists bound in the constructor, which must run first.
        BitrateCombo.SelectedIndex = _encoderSettings.OpusBitrateQuality;
        ModeCombo.SelectedIndex = _encoderSettings.OpusMode;
    }

    public void SaveSettings()
    {
        // An empty selection stores -1.
        _encoderSettings.OpusBitrateQuality = BitrateCombo.SelectedIndex;
        _encoderSettings.OpusMode = ModeCombo.SelectedIndex;
    }
}
