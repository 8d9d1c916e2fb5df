/*
 * Pairs the database connection settings with the streamer version for the advanced settings view.
 */
using Helium.Api.Models.Entities;

namespace Helium.Api.Models.ViewModels
{
    public class SettingsAdvancedViewModel
    {
        public DatabaseConnection DatabaseConnection { get; set; }
        public StreamerVersion StreamerVersion { get; set; }
    }
}
