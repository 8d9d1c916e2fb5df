/*
 * Database connection state and error message, plus premium and light-theme flags.
 */
namespace Helium.Api.Models.V4.ViewModels
{
    public class DbStatusViewModel
    {
        public bool IsConnected { get; set; }

        public string ErrorMessage { get; set; }

        public bool IsPremium { get; set; }

        public bool UseLightTheme { get; set; }
    }
}
