/*
 * Declares a private nested class that bundles a favourite flag, a numeric rating, a text query
 * and a genre into one settable object for the tracks page control.
 */
using System.Collections.Concurrent;
using System.Windows;
using System.Windows.Controls;
using Helium.App.Infrastructure;
using Helium.App.Infrastructure.Interfaces;
using Helium.App.Models.Types;
using Helium.Business;
using Telerik.Windows.Controls;
using Telerik.Windows.Controls.GridView;
using Telerik.Windows.Data;
using Helium.Abstractions;


namespace Helium.App.UserControls
{
    public partial class TracksPageUserControl : HelpBaseUserControl, IEventListener, ITracksPage, IMusicExplorerTrackList, IActiveView, IRefresh, ISelectFile, IStatusbar, IContentUnloader
    {
        /// <summary>
        /// Only TracksPageUserControl can see this class. A new instance starts with IsFavourite
        /// false, Rating 0, and Query and Genre null until they are assigned.
        /// </summary>
        private class TrackQuickFilterHolder
        {
            public bool IsFavourite { get; set; }
            public double Rating { get; set; }
            public string Query { get; set; }
            public string Genre { get; set; }
        }

    }
}
