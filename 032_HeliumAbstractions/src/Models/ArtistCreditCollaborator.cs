using System.Collections.Generic;
using Helium.Abstractions.Types;

namespace Helium.Abstractions.Models;

/// <summary>
/// Represents an artist who has collaborated with another artist.
/// </summary>
/// <param name="ArtistId">The database ID of the collaborator.</param>
/// <param name="ArtistName">The display name of the collaborator.</param>
/// <param name="Group">The resolved relationship type (e.g., Collaborator, ProducedBy, EditedBy).</param>
/// <param name="SharedTracks">The number of tracks they've collaborated on together.</param>
public sealed record ArtistCreditCollaborator(
    int ArtistId,
    string ArtistName,
    HeliumRelationTypes Group,
    int SharedTracks)
{
    /// <summary>
    /// Gets the list of roles the collaborator has performed in shared tracks.
    /// </summary>
    public IReadOnlyList<string> Roles { get; init; } = [];
}
