/*
 * Pairs a conversion mode with a display name string.
 */
using Helium.Abstractions.Types;


namespace Helium.App.Classes
{
    public class ConversionComboItem
    {
        public ConversionModes Mode { get; set; }
        public string DisplayName { get; set; }
    }
}
