/*
 * Provides the active simple-search fields and saves a changed set of them.
 */
using Helium.Dal.Core.Types;

namespace Helium.App.Classes;

public interface ISimpleSearchService
{
	List<SimpleSearchField> ActiveFields { get; }
	void Save(List<SimpleSearchField> activeFields);
}
