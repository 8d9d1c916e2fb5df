using System.Windows;
using Helium.App.Languages;
using Helium.App.Models;

namespace Helium.App.Dialogs
{
    /// <summary>
    /// Shows a message that the user can silence: the answer is kept under the key in
    /// HeliumGlobal.DoNotShowAgainValues, and a silenced key shows nothing more.
    /// </summary>
    public static class DoNotShowAgainDialog
    {
        /// <param name="key">Key the answer is stored under.</param>
        /// <param name="translationKey">Translation key of the text; empty uses <paramref name="defaultText"/>.</param>
        /// <param name="defaultText">Text when the translation key is empty or unknown.</param>
        /// <param name="isWarning">Shows the message with the warning caption.</param>
        /// <param name="message">More text shown under the first.</param>
        public static void ShowDoNotShowAgainDialog(string key, string translationKey, string defaultText, bool isWarning = false, string message = "")
        {
            var values = HeliumGlobal.Instance.DoNotShowAgainValues;
            if (values.TryGetValue(key, out bool silenced) && silenced)
                return;

            string text = string.IsNullOrEmpty(translationKey) ? null : Translation.ResourceManager.GetString(translationKey);
            if (string.IsNullOrEmpty(text))
                text = defaultText;
            if (!string.IsNullOrEmpty(message))
                text += "\n\n" + message;
            string doNotShow = Translation.ResourceManager.GetString("DoNotShowAgain") ?? "Do not show again";

            var result = MessageBoxWindow.ShowMessageQuery(text + "\n\n" + doNotShow + "?", isWarning ? "Warning" : string.Empty,
                MessageBoxButton.YesNo);
            values[key] = result == MessageBoxResult.Yes;
        }
    }
}
