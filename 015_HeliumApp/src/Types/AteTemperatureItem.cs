/*
 * Pairs a temperature with a display label that is recomputed through TemperatureLabels.ForValue
 * on every read.
 */
using Helium.App.Helpers;

namespace Helium.App.Types;

public class AteTemperatureItem
{
    public float Temperature { get; set; }
    public string DisplayName => TemperatureLabels.ForValue(Temperature);
}
