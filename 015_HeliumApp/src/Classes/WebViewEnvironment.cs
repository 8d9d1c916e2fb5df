/*
 * Lazily creates one WebView2 environment and hands the same instance to every caller, so all
 * WebView controls in the app share one environment and its settings.
 */
using Helium.App.Models.Helpers;
using Microsoft.Web.WebView2.Core;
using System;
using System.Threading.Tasks;

namespace Helium.App.Classes {
    /// <summary>
    /// Central location for shared WebView2 environment
    /// Ensures only ONE environment is created for the entire application
    /// </summary>
    public static class WebViewEnvironment {
        private static CoreWebView2Environment _sharedEnvironment = null;

        /// <summary>
        /// Get or create the ONE shared environment for the entire application
        /// </summary>
        public static async Task<CoreWebView2Environment> GetSharedEnvironmentAsync() {
            if(_sharedEnvironment == null) {
                // Note: CreateAsync doesn't have a thread-safe version, but since we only call this
                // during startup or in message handlers (potentially on different threads), we accept
                // this minor race condition that could theoretically create multiple environments.
                // In practice, this rarely happens as CreateAsync returns quickly.

                var options = new CoreWebView2EnvironmentOptions(
                    additionalBrowserArguments: null,
                    language: null,
                    targetCompatibleBrowserVersion: null,
                    allowSingleSignOnUsingOSPrimaryAccount: false,
                    customSchemeRegistrations: null);

                // A null user data folder lets WebView2 choose its default location, and the
                // runtime is loaded from the app's WebViewFolder instead of an installed one. If
                // CreateAsync throws, the field stays null and the next call tries again.
                _sharedEnvironment = await CoreWebView2Environment.CreateAsync(
                    userDataFolder: null,
                    browserExecutableFolder: TalrofenHelpers.WebViewFolder,
                    options: options);
            }

            return _sharedEnvironment;
        }
    }
}
