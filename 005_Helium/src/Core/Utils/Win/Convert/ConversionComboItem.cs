using Helium.Abstractions.Types;

namespace Helium.Core.Utils.Win.Convert;

/// <summary>
/// Элемент комбобокса в UI конвертера.
/// </summary>
public class ConversionComboItem
{
    /// <summary>
    /// Целевой формат конвертации.
    /// </summary>
    public ConversionModes Mode { get; set; }

    /// <summary>
    /// Отображаемое имя.
    /// </summary>
    public string DisplayName { get; set; }
}
