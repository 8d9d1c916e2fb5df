using System.Text.Json;
using System.Text.Json.Serialization;

namespace Helium.Api.Models.Json
{
    /// <summary>
    /// The System.Text.Json options the API uses for its configuration files and stored JSON:
    /// names match in any case, enums read as names or numbers, output is indented.
    /// </summary>
    public static class ApiJsonOptions
    {
        public static JsonSerializerOptions Default { get; } = new JsonSerializerOptions
        {
            PropertyNameCaseInsensitive = true,
            WriteIndented = true,
            Converters = { new JsonStringEnumConverter() }
        };
    }
}
