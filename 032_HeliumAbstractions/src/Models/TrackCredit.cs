using Helium.Abstractions.Types;

namespace Helium.Abstractions.Models;

/// <summary>
/// Represents a credit as applied to a specific track, including the artist and their role.
/// </summary>
/// <param name="Type">The type of credit (e.g., involved people vs musician).</param>
/// <param name="Role">The role description (e.g., "Vocals", "Guitar", "Producer").</param>
/// <param name="ArtistId">The database ID of the credited artist.</param>
/// <param name="ArtistName">The display name of the credited artist.</param>
/// <param name="OrderNumber">The sort order of this credit in the track's credit list.</param>
public sealed record TrackCredit(
    HeliumCreditType Type,
    string Role,
    int ArtistId,
    string ArtistName,
    int OrderNumber);
