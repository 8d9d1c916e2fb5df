/*
 * Carries a label insights filter as an immutable event payload.
 */
namespace Helium.App.ViewModels;

public class LabelInsightsFilterEvent
{
    public LabelInsightsFilter Filter { get; init; }
}
