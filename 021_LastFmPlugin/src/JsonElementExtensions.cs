namespace LastFmPlugin;

public static class JsonElementExtensions
{
    /// <summary>
    /// Retrieves a string property from a JSON element, returning a default value if the property doesn't exist
    /// or is not a string.
    /// </summary>
    /// <param name="element">The JSON element to retrieve the property from.</param>
    /// <param name="propertyName">The name of the property to retrieve.</param>
    /// <param name="defaultValue">The default value to return if the property doesn't exist or is not a string. Defaults to empty string.</param>
    /// <returns>The string value of the property, or the default value if the property doesn't exist or is not a string.</returns>
    /// <exception cref="InvalidOperationException">Thrown when the element is not a JSON object.</exception>
    public static string GetPropertyStringOrDefault(this System.Text.Json.JsonElement element, string propertyName, string defaultValue = "")
    {
        // TryGetProperty throws InvalidOperationException when the element is not an object, so
        // arrays or scalars are not treated as missing.
        if (element.TryGetProperty(propertyName, out System.Text.Json.JsonElement property))
        {
            // A JSON null, number or boolean would make GetString throw or return null, so
            // anything that is not a string token goes straight to the default.
            if (property.ValueKind != System.Text.Json.JsonValueKind.String)
            {
                return defaultValue;
            }
            // For a string kind GetString does not return null; the coalesce keeps the result
            // non-null for callers.
            return property.GetString() ?? defaultValue;
        }
        return defaultValue;
    }
}
