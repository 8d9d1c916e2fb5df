using System.Windows;
using Helium.Abstractions.Types;
using Helium.App.Infrastructure.Bootstrapper;
using Helium.App.Types;
using Helium.App.Views.EncoderOptions;

namespace Helium.App.Dialogs
{
    /// <summary>
    /// The options of one output format: the encoder settings are read from the settings file, the format's option
    /// page (Views/EncoderOptions) edits them, and OK writes them back to the file.
    /// </summary>
    public partial class EncoderOptions : Window
    {
        private IEncoderSettingsPage _page;
        private string _settingsFile;

        public EncoderOptions()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Shows the page of the given format; a format without a page shows its current settings only.
        /// </summary>
        public void Populate(ConversionModes mode, string settingsFile, bool syncMode)
        {
            _settingsFile = settingsFile;
            var settings = ServiceLocator.Instance.EncoderSettings;
            settings.LoadSettings(settingsFile);

            switch (mode)
            {
                case ConversionModes.Wave:
                    var wave = new EopWave();
                    wave.Populate();
                    _page = wave;
                    break;
                case ConversionModes.WavPack:
                    var wavPack = new EopWavPack();
                    wavPack.Populate(syncMode);
                    _page = wavPack;
                    break;
                case ConversionModes.WMA:
                    var wma = new EopWma();
                    wma.Populate();
                    _page = wma;
                    break;
            }

            PageFrame.Content = _page;
            SettingInfoTb.Text = settings.EncoderDisplayText(mode);
        }

        private void OkButton_Click(object sender, RoutedEventArgs e)
        {
            _page?.SaveSettings();
            ServiceLocator.Instance.EncoderSettings.SaveSettings(_settingsFile);
            DialogResult = true;
        }
    }
}
