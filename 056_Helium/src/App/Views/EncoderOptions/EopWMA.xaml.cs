/*
 * Encoder settings page for WMA. The constructor fills both quality lists once from the shared
 * encoder settings, Populate shows the stored mode and chosen indices on the controls, and
 * SaveSettings writes the controls back.
 */
using System.Windows.Controls;
using Helium.App.Infrastructure.Bootstrapper;
using Helium.App.Types;
using Telerik.Windows.Controls;

namespace Helium.App.Views.EncoderOptions
{
    public partial class EopWma : Page, IEncoderSettingsPage
    {
        private readonly Abstractions.Interfaces.IEncoderSettings _encoderSettings;

        public EopWma()
        {
            InitializeComponent();
            _encoderSettings = ServiceLocator.Instance.EncoderSettings;

            // Populate list items once
            CbrCombo.ItemsSource = _encoderSettings.WmaCbrList;
            VbrCombo.ItemsSource = _encoderSettings.WmaVbrList;
        }

        public void Populate()
        {
            CbrButton.IsChecked = _encoderSettings.WmaUseConstantBitrate;
            VbrButton.IsChecked = !_encoderSettings.WmaUseConstantBitrate;
            // These indices select items from the lists set in the constructor, so those lists
            // must be in place before Populate runs.
            CbrCombo.SelectedIndex = _encoderSettings.WmaConstantBitrateQuality;
            VbrCombo.SelectedIndex = _encoderSettings.WmaVbrQuality;
        }

        public void SaveSettings()
        {
            _encoderSettings.WmaUseConstantBitrate = CbrButton.IsChecked ?? false;
            _encoderSettings.WmaConstantBitrateQuality = CbrCombo.SelectedIndex;
            _encoderSettings.WmaVbrQuality = VbrCombo.SelectedIndex;
        }
    }
}
