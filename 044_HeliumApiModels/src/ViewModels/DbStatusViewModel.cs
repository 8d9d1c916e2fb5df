/*
 * Reports whether the database connection works, with an error message plus premium and light
 * theme flags.
 */
namespace Helium.Api.Models.ViewModels
{
    public class DbStatusViewModel
    {
        public bool IsConnected { get; set; }
        public string ErrorMessage { get; set; }
        public bool IsPremium { get; set; }
        public bool UseLightTheme { get; set; }
    }
}
