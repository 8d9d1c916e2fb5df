/*
 * Data for the advanced settings page: the database connection details and the StreamerVersion
 * value.
 */
using Helium.Api.Models.Entities;
using Helium.Api.Models.V4.Entities;

namespace Helium.Api.Models.V4.ViewModels
{
    public class SettingsAdvancedViewModel
    {
        public DatabaseConnection DatabaseConnection { get; set; }

        public StreamerVersion StreamerVersion { get; set; }
    }
}
