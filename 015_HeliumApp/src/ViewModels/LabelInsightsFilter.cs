/*
 * Lists two label filters, All and NewLabels; All is zero, so an unset value is All.
 */
namespace Helium.App.ViewModels;

public enum LabelInsightsFilter
{
	All,
	NewLabels
}
