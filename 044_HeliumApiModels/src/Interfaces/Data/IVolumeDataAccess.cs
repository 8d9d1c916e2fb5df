/*
 * Reads volumes as a tree: the root volumes, then the volumes inside one volume.
 */
using Helium.Api.Models.Entities;
using System.Collections.Generic;

namespace Helium.Api.Models.Interfaces.Data;

public interface IVolumeDataAccess
{
	IEnumerable<Volume> GetRootVolumes();

	IEnumerable<Volume> GetVolumesInVolume(int volumeId);
}
