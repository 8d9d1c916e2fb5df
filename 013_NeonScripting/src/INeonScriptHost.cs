using System;
using System.Collections.Generic;
using NeonScripting.Models;

namespace NeonScripting;

/// <summary>
/// Provides access to objects in the main application
/// </summary>
public interface INeonScriptHost
{
    /// <summary>
    /// Returns the application name
    /// </summary>
    string Name { get; }

    /// <summary>
    /// Returns all tracks in the database, includeing duplicates
    /// Use DistinctTracks to filter out multiple copies of the same song
    /// </summary>
    IEnumerable<NeonScriptTrack> Tracks { get; }

    /// <summary>
    /// Returns all tracks in the database, excluding duplants
    /// Use Tracks to get everything in the database
    /// </summary>
    IEnumerable<NeonScriptTrack> DistinctTracks { get; }

    /// <summary>
    /// Returns all Albums in the database
    /// </summary>
    IEnumerable<NeonScriptAlbum> Albums { get; }

    /// <summary>
    /// Returns all Artists in the database
    /// </summary>
    IEnumerable<NeonScriptArtist> Artists { get; }

    /// <summary>
    /// Access database for advanced scripts
    /// Please only modify tables used by the script
    /// NeonScripting uses multithreading so transactions
    /// may fail due to deadlocks
    /// </summary>
    INeonScriptDatabase Database { get; }

    /// <summary>
    /// Entry point to every host operation in INeonRemoteCalls.
    /// </summary>
    INeonRemoteCalls RemoteCalls { get; }

    /// <summary>
    /// Post Textmessages to the host application
    /// </summary>
    /// <param name="status"></param>
    void UpdateProgress(string status);

    /// <summary>
    /// Gets or sets a message sent from the script to the host application
    /// </summary>
    string ReturnMessage { get; set; }

    /// <summary>
    /// Gets or sets the active album
    /// </summary>
    NeonScriptAlbum? SelectedAlbum { get; set; }

    /// <summary>
    /// Gets the current API version
    /// </summary>
    NeonApiVersion ApiVersion { get; }

    /// <summary>
    /// Allows the script to subscribe to NeonEvents
    /// </summary>
    Action<NeonScriptEventTypes>? NeonEvent { get; set; }
}
