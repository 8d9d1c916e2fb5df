using System.Collections.Generic;
using Helium.Abstractions.Interfaces.Models;
using NeonScripting;

namespace Helium.App.Interfaces
{
	/// <summary>
	/// Selected Files Locator
	/// </summary>
	public interface ISelectedFilesLocator
	{
		/// <summary>
		/// Tracks
		/// </summary>
		IEnumerable<INeonTrack> Tracks { get; }

		/// <summary>
		/// Albums
		/// </summary>
		IEnumerable<INeonAlbum> Albums { get; }

		/// <summary>
		/// Artists
		/// </summary>
		IEnumerable<INeonArtist> Artists { get; }
		/// <summary>
		/// Single album of the current selection, alongside the Albums list.
		/// </summary>
		INeonAlbum SelectedAlbum { get; }
	}
}
