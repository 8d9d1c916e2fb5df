/*
 * Contract for browsing volumes level by level, roots first.
 */
using Helium.Api.Models.Entities;
using Helium.Api.Models.V4.Entities;


namespace Helium.Api.Models.V4.Interfaces.Services;

public interface IVolumeService
{
    IEnumerable<Volume> GetRootVolumes();
    IEnumerable<Volume> GetVolumesInVolume(int volumeId);
}
