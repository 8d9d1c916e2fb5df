/*
 * Builds a new options object on every call. It sets optional camel-case names and indentation,
 * allows named floating-point literals such as NaN, and writes cycles as null instead of throwing.
 */
using System.Text.Json;
using System.Text.Json.Serialization;

namespace Helium.App.Models.Helpers
{
    public static class JsonHelpers
    {
        public static JsonSerializerOptions JsonOptions(bool format=false, bool camelCase=false)
        {
            return new JsonSerializerOptions()
            {
                PropertyNamingPolicy = camelCase ? JsonNamingPolicy.CamelCase : null,
                NumberHandling = JsonNumberHandling.AllowNamedFloatingPointLiterals,
                WriteIndented = format,
                ReferenceHandler = ReferenceHandler.IgnoreCycles
            };
        }
    }
}
