using System.Collections.Generic;
using Helium.Api.Models.Entities;
using Helium.Api.Models.Interfaces.Data;
using Helium.Api.Models.Interfaces.Services;

namespace Helium.Api.Logic.Services;

/// <summary>
/// The library's volumes (root folders and the folders inside them), as the database lists them.
/// </summary>
public class VolumeService : IVolumeService
{
    private readonly IVolumeDataAccess _volumeDataAccess;

    public VolumeService(IVolumeDataAccess volumeDataAccess)
    {
        _volumeDataAccess = volumeDataAccess;
    }

    public IEnumerable<Volume> GetRootVolumes()
    {
        return _volumeDataAccess.GetRootVolumes();
    }

    public IEnumerable<Volume> GetVolumesInVolume(int volumeId)
    {
        return _volumeDataAccess.GetVolumesInVolume(volumeId);
    }
}
