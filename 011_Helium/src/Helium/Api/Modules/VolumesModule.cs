/*
 * Returns volume listings as JSON from a module built on the secure base: one route gives the root
 * volumes and the other gives the volumes inside a given volume id.
 */
using Helium.Api.Modules.Base;
using Neon.Api.Pcl.Models.Interfaces;
using Nancy;

namespace Helium.Api.Modules
{
    public class VolumesModule : HeliumApiSecureModuleBase
    {
        public VolumesModule(IApiVolumeRepository repository)
        {
            Get["volumes"] = _ =>
            {
                var volumes = repository.GetRootVolumes();
                return Response.AsJson(volumes, HttpStatusCode.OK);
            };

            Get["volumes/{volumeid}"] = c =>
            {
                int volumeId = c.volumeid;

                // Results are returned with status 200 whatever the repository returns, including
                // an empty list.
                var results = repository.GetVolumesInVolume(volumeId);
                return Response.AsJson(results, HttpStatusCode.OK);
            };
        }

    }
}
