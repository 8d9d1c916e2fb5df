/*
 * Lists four search result views; Undefined is zero, so an unset value is Undefined.
 */
namespace Helium.App.ViewModels;

public enum SearchResultView
{
	Undefined,
	Artists,
	Albums,
	Tracks
}
