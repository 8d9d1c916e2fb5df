using Helium.Abstractions.Types;

namespace Helium.Abstractions.Models;

/// <summary>
/// Represents a credit with a specific role for an artist.
/// </summary>
/// <param name="Role">The role description (e.g., "Vocals", "Guitar", "Producer").</param>
/// <param name="Artist">The name of the credited artist.</param>
/// <param name="Type">The type of credit (e.g., involved people vs musician).</param>
public sealed record ArtistCredit(string Role, string Artist, HeliumCreditType Type);
