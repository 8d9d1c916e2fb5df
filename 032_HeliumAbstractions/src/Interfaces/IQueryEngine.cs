/*
 * Holds a list of search field holders, which can be loaded from JSON and turned into one query
 * string. A single holder can also become query text or readable text, and a list can become
 * readable text.
 */
using System.Collections.Generic;

using Helium.Abstractions.Types;

namespace Helium.Abstractions.Interfaces
{
    public interface IQueryEngine
    {
        List<AdvancedSearchFieldHolder> QueryData { get; set; }

        void LoadQuery(string json);

        string GetQuery();

        int LengthStringToInt(string data);
        string HolderToQuery(AdvancedSearchFieldHolder holder);
        string HolderToText(AdvancedSearchFieldHolder holder);
        string HolderToText(List<AdvancedSearchFieldHolder> holders);
    }
}
