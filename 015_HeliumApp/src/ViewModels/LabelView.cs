/*
 * Lists two label views, None and Insights; None is zero, so an unset value is None.
 */
namespace Helium.App.ViewModels;

public enum LabelView
{
    None,
    Insights
}
