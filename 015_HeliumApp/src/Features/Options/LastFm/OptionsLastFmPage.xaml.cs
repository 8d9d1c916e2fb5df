/*
 * Edits Last.fm and ListenBrainz scrobbling settings kept in the shared service settings object
 * from the service locator. Populate copies the stored values into the controls and picks which
 * service panel to show, and the radio button handler swaps the panels. SaveSettings writes the
 * edited values back and persists them. Last.fm sign-in trades a username and password for a
 * session token through the Last.fm client, while ListenBrainz validation checks a token and
 * stores the user it returns. Changing the Last.fm key or secret clears the stored session, and
 * changing the ListenBrainz token clears the stored user.
 */
using System;
using System.Net.Http;
using System.Threading.Tasks;
using System.Windows;
using Helium.App.Dialogs;
using Helium.App.Helpers;
using Helium.App.Infrastructure.Bootstrapper;
using Helium.Abstractions.Interfaces;
using Helium.Downloading.ListenBrainz;
using IF.Lastfm.Core.Api;
using Page = System.Windows.Controls.Page;

namespace Helium.App.Features.Options.LastFm
{
    public partial class OptionsLastFmPage : Page, IOptionsPage
    {
        private readonly IServiceSettings _serviceSettings;

        public OptionsLastFmPage()
        {
            InitializeComponent();
            _serviceSettings = ServiceLocator.Instance.ServiceSettings;
        }

        public OptionsWindowViewModel OptionsWindowViewModel { get; set; }

        public string SearchContents { get; set; }

        public void Populate()
        {
            ApiKeyTextBox.Text = _serviceSettings.LastFmApiKey;
            ApiSecretPasswordBox.Password = _serviceSettings.LastFmApiSecret;

            ListenBrainzTokenPasswordBox.Password = _serviceSettings.ListenBrainzToken;
            UseListenBrainzCheckbox.IsChecked = _serviceSettings.UseListenBrainz;

            UpdateLastFmSettings();

            // ListenBrainz is selected only when it is enabled and Last.fm is not. If both flags
            // are true or both are false, the Last.fm radio button is checked instead.
            var useListenBrainz = _serviceSettings.UseListenBrainz && !_serviceSettings.UseLastFm;
            ListenBrainzRadioButton.IsChecked = useListenBrainz;
            LastFmRadioButton.IsChecked = !useListenBrainz;
        }

        private void ServiceRadioButton_OnChecked(object sender, RoutedEventArgs e)
        {
            var isListenBrainz = ListenBrainzRadioButton.IsChecked == true;
            ListenBrainzPanel.Visibility = isListenBrainz ? Visibility.Visible : Visibility.Collapsed;
            LastFmPanel.Visibility = isListenBrainz ? Visibility.Collapsed : Visibility.Visible;
        }

        public void SaveSettings()
        {
            ApplyLastFmApiKeys();

            // Last.fm is enabled only when its radio button is selected and its checkbox is
            // ticked, so choosing ListenBrainz turns Last.fm off on save.
            _serviceSettings.UseLastFm = LastFmRadioButton.IsChecked == true && UseLastFmCheckbox.IsChecked == true;

            ApplyListenBrainzSettings();

            _serviceSettings.SaveSettings();
        }

        private void ApplyLastFmApiKeys()
        {
            var apiKey = ApiKeyTextBox.Text.Trim();
            var apiSecret = ApiSecretPasswordBox.Password.Trim();

            // When the key and secret are unchanged, returning early keeps the existing session
            // through an ordinary save.
            if (apiKey == _serviceSettings.LastFmApiKey && apiSecret == _serviceSettings.LastFmApiSecret)
                return;

            _serviceSettings.LastFmApiKey = apiKey;
            _serviceSettings.LastFmApiSecret = apiSecret;
            // The session was issued for the old key pair, so it is cleared here, and
            // UpdateLastFmSettings then shows the activation grid again.
            _serviceSettings.LastFmSession = string.Empty;
            UpdateLastFmSettings();
        }

        private void ApplyListenBrainzSettings()
        {
            var token = ListenBrainzTokenPasswordBox.Password.Trim();
            // A new token clears the stored user name, which ValidateListenBrainz_OnClick fills in
            // again after a successful check.
            if (token != _serviceSettings.ListenBrainzToken)
            {
                _serviceSettings.ListenBrainzToken = token;
                _serviceSettings.ListenBrainzUser = string.Empty;
            }

            // This follows the same rule as Last.fm: the ListenBrainz radio button must be
            // selected and its checkbox ticked.
            var useListenBrainz = ListenBrainzRadioButton.IsChecked == true && UseListenBrainzCheckbox.IsChecked == true;
            if (useListenBrainz != _serviceSettings.UseListenBrainz)
                _serviceSettings.UseListenBrainz = useListenBrainz;
        }

        private void UpdateLastFmSettings()
        {
            // An empty session means no sign-in has happened, so the activation grid is shown.
            // Otherwise the settings grid is shown.
            if (string.IsNullOrEmpty(_serviceSettings.LastFmSession))
            {
                ActivateLastFmGrid.Visibility = Visibility.Visible;
                LastFmSettingsGrid.Visibility = Visibility.Collapsed;
            }
            else
            {
                ActivateLastFmGrid.Visibility = Visibility.Collapsed;
                LastFmSettingsGrid.Visibility = Visibility.Visible;
            }

            // The checkbox shows the stored flag, so any unsaved tick in the UI is replaced.
            UseLastFmCheckbox.IsChecked = _serviceSettings.UseLastFm;
        }

        private async Task<string> GetSessionKey()
        {
            // A token is requested only when no session is stored. If a session already exists, or
            // the sign-in fails, the method returns an empty string.
            if (string.IsNullOrEmpty(_serviceSettings.LastFmSession))
            {
                var lastFmClient = new LastfmClient(_serviceSettings.LastFmApiKey, _serviceSettings.LastFmApiSecret, null);
                var result =
                    await lastFmClient.Auth.GetSessionTokenAsync(this.UsernameTextBox.Text,
                        this.PasswordTextBox.Password);

                if (result.Success)
                {
                    return lastFmClient.Auth.UserSession.Token;
                }

                MessageBoxWindow.ShowMessage(TranslationHelper.GetString("CouldNotConnectToLastFm"));
                return string.Empty;
            }

            return string.Empty;
        }

        private async void RegisterLastFm_OnClick(object sender, RoutedEventArgs e)
        {
            try
            {
                if (string.IsNullOrWhiteSpace(ApiKeyTextBox.Text) ||
                    string.IsNullOrWhiteSpace(ApiSecretPasswordBox.Password))
                {
                    MessageBoxWindow.ShowMessage(TranslationHelper.GetString("LastFm_ApiKeyMissing"));
                    return;
                }

                // Applying the keys first clears the session when they changed, so GetSessionKey
                // requests a new token with the new keys.
                ApplyLastFmApiKeys();

                var lastFmSession = await GetSessionKey();
                // An empty result from a failed sign-in is stored as the session, so
                // UpdateLastFmSettings keeps the activation grid visible.
                _serviceSettings.LastFmSession = lastFmSession;
                _serviceSettings.LastFmUser = UsernameTextBox.Text;

                _serviceSettings.SaveSettings();

                UpdateLastFmSettings();
            }
            catch (Exception ex)
            {
                // This handler is async void, so exceptions are caught here and shown rather than
                // left unhandled on the dispatcher.
                MessageBoxWindow.ShowMessage(ex.Message);
            }
        }

        private void Logout_OnClick(object sender, RoutedEventArgs e)
        {
            try
            {
                _serviceSettings.LastFmSession = string.Empty;
                _serviceSettings.LastFmUser = string.Empty;
                // The session and user are cleared in memory before ClearLastFm is called, and the
                // grids are then refreshed.
                _serviceSettings.ClearLastFm();

                UpdateLastFmSettings();
            }
            catch (Exception ex)
            {
                MessageBoxWindow.ShowMessage(ex.Message);
            }
        }

        private async void ValidateListenBrainz_OnClick(object sender, RoutedEventArgs e)
        {
            var token = ListenBrainzTokenPasswordBox.Password.Trim();
            // A blank token, after trimming, is reported as invalid without making any network
            // call.
            if (string.IsNullOrEmpty(token))
            {
                ListenBrainzStatusTextBlock.Text = TranslationHelper.GetString("ListenBrainz_Invalid");
                return;
            }

            try
            {
                var listenBrainzClient = new ListenBrainzClient(null);
                var user = await listenBrainzClient.ValidateTokenAsync(token);

                // A null user means the service rejected the token.
                if (user == null)
                {
                    ListenBrainzStatusTextBlock.Text = TranslationHelper.GetString("ListenBrainz_Invalid");
                    return;
                }

                // A valid token and its user are saved right away, without waiting for the page's
                // SaveSettings.
                _serviceSettings.ListenBrainzToken = token;
                _serviceSettings.ListenBrainzUser = user;
                _serviceSettings.SaveSettings();

                ListenBrainzStatusTextBlock.Text = string.Format(TranslationHelper.GetString("ListenBrainz_Connected"), user);
            }
            catch (Exception ex) when (ex is HttpRequestException || ex is TaskCanceledException)
            {
                // Only request failures and cancellations or timeouts are turned into a status
                // message here.
                ListenBrainzStatusTextBlock.Text = TranslationHelper.GetString("ListenBrainz_Failed");
            }
        }

        private void LogoutListenBrainz_OnClick(object sender, RoutedEventArgs e)
        {
            _serviceSettings.ClearListenBrainz();
            // The controls are reset as well, because a later SaveSettings would otherwise read
            // the old token from the password box and write it back.
            ListenBrainzTokenPasswordBox.Password = string.Empty;
            UseListenBrainzCheckbox.IsChecked = false;
            ListenBrainzStatusTextBlock.Text = string.Empty;
        }
    }
}
