using System.Collections.Generic;
using Helium.Abstractions.Interfaces.Models;
using Helium.App.Helpers;
using Helium.App.Infrastructure.Interfaces;

namespace Helium.App.Classes
{
    /// <summary>
    ///     This class gets the data from the current main window, and makes it exportable
    /// </summary>
    public class SelectedFilesLocator : ISelectedFilesLocator
    {
        /// <summary>
        ///     Gets the currently selected tracks.
        /// </summary>
        /// <value>
        ///     The tracks.
        /// </value>
        public IEnumerable<INeonTrack> Tracks => GeneralAppHelpers.GetMainWindow.SelectedNeonTracks;

        /// <summary>
        ///     Gets the selected albums.
        /// </summary>
        /// <value>
        ///     The albums.
        /// </value>
        public IEnumerable<INeonAlbum> Albums => GeneralAppHelpers.GetMainWindow.SelectedNeonAlbums;

        /// <summary>
        ///     Gets the selected artists.
        /// </summary>
        /// <value>
        ///     The artists.
        /// </value>
        public IEnumerable<INeonArtist> Artists => GeneralAppHelpers.GetMainWindow.SelectedNeonArtists;

        /// <summary>
        ///     Gets the selected album.
        /// </summary>
        /// <value>
        ///     The selected album.
        /// </value>
        public INeonAlbum SelectedAlbum =>
            GeneralAppHelpers.GetMainWindow.SelectedAlbum;
    }
}
