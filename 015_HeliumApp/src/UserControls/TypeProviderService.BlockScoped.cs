/*
 * Builds a Dynamic LINQ ParsingConfig once and returns the cached instance on every later call;
 * the config registers AlbumInfoPayload as a custom type so parsed expressions can use it.
 */
using System.Linq.Dynamic.Core;
using System.Linq.Dynamic.Core.CustomTypeProviders;

namespace Helium.App.UserControls
{
    /// <summary>
    /// Its positional properties are AlbumName and AlbumId.
    /// </summary>
    internal record AlbumInfoPayload(string AlbumName, int AlbumId);

    public static class TypeProviderService
    {
        static bool Initiated { get; set; }
        static ParsingConfig _config;
        public static ParsingConfig GetConfig()
        {
            if (Initiated)
            {
                return _config;
            }

            _config = new ParsingConfig();
            var customTypes = new List<Type>(1)
            {
                typeof(AlbumInfoPayload)
            };
            _config.CustomTypeProvider = new DefaultDynamicLinqCustomTypeProvider(_config, customTypes, true);
            // The flag is set only after _config is assigned, so later calls return a fully built
            // config.
            Initiated = true;
            return _config;
        }
    }
}
