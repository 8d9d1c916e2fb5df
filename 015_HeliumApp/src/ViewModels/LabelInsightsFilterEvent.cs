namespace Helium.App.ViewModels;

public class LabelInsightsFilterEvent
{
    /// <summary>
    /// Declared non-null but has no default value, so it must be set in the initializer.
    /// </summary>
    public LabelInsightsFilter Filter { get; init; } = null!;
}
