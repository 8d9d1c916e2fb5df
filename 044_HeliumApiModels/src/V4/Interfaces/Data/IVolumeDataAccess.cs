/*
 * Declares volume tree reads: the root volumes and the volumes inside a given volume.
 */
using Helium.Api.Models.Entities;
using Helium.Api.Models.V4.Entities;

namespace Helium.Api.Models.V4.Interfaces.Data;

public interface IVolumeDataAccess
{
    IEnumerable<Volume> GetRootVolumes();

    IEnumerable<Volume> GetVolumesInVolume(int volumeId);
}
