using AutoMapper;

namespace Helium.Api.Logic
{
    /// <summary>
    /// Builds the API's entity-to-view-model mappings (<see cref="AutoMapperApiProfile"/>) once at
    /// host start.
    /// </summary>
    public static class AutoMapperConfiguration
    {
        public static IMapper Mapper { get; private set; }

        public static void Configure()
        {
            var configuration = new MapperConfiguration(cfg => cfg.AddProfile<AutoMapperApiProfile>());
            Mapper = configuration.CreateMapper();
        }
    }
}
