using Helium.Abstractions.Interfaces.Models;
using System.Collections.Generic;
using NeonScripting;

namespace Helium.App.Interfaces
{
	/// <summary>
	/// Playlist Export Interface
	/// </summary>
	public interface IPlaylistExport
	{

		/// <summary>
		/// Export selected Playlist
		/// </summary>
		/// <param name="filename"></param>
		/// <param name="relativePath"></param>
		/// <param name="tracks"></param>
		/// <param name="extendedInformation"></param>
		void ExportPlaylist(string filename, bool relativePath, IEnumerable<INeonTrack> tracks,
			bool extendedInformation = true);
	}
}
