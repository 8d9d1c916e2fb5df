/*
 * Declares listing of root volumes and of volumes nested in one volume.
 */
using Helium.Api.Models.Entities;

namespace Helium.Api.Models.Interfaces.Services;

public interface IVolumeService
{
    IEnumerable<Volume> GetRootVolumes();
    IEnumerable<Volume> GetVolumesInVolume(int volumeId);
}
