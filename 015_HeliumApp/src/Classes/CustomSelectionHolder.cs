
/*
 * Immutable record of a cancel flag plus per-field yes/no choices, each false unless given.
 */
namespace Helium.App.Classes;

public record CustomSelectionHolder(
    bool Cancel,
    bool BornName = false,
    bool Country = false,
    bool Webpage = false,
    bool ExternalId = false,
    bool Formed = false,
    bool Disbanded = false,
    bool Biography = false,
    bool Picture = false,
    bool Downloaded = false);
