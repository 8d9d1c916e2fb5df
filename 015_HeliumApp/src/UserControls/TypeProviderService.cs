/*
 * Builds one Dynamic LINQ ParsingConfig lazily on the first GetConfig call and returns that same
 * instance afterwards. Its custom type provider registers AlbumInfoPayload so that dynamic query
 * expressions can refer to the type.
 */
using System.Linq.Dynamic.Core;
using System.Linq.Dynamic.Core.CustomTypeProviders;
using System.Text.Json;
using Telerik.Windows.Controls;

namespace Helium.App.UserControls;

public static class TypeProviderService
{
    private static bool Initiated { get; set; }
    private static ParsingConfig _config;

    public static ParsingConfig GetConfig()
    {
        if (Initiated)
        {
            return _config;
        }

        _config = new ParsingConfig();
            
        // Add here the types that need to be present in the queries
        IList<Type> coreTypes = new List<Type> { typeof(AlbumInfoPayload) };

        _config.CustomTypeProvider = new DefaultDynamicLinqCustomTypeProvider(
            _config, 
            coreTypes,
            true);

        Initiated = true;

        return _config;
    }
}

internal record AlbumInfoPayload(string AlbumName, int AlbumId);
