/*
 * Declares two positional records, compared by value, each carrying a small set of read-only data
 * fields.
 */
using BrateRix.Abstractions.Entities.Enums;

namespace Helium.App.Dal.Repositories;

public record IdReferenceItem(PluginExternalIds IdType, int ReferenceId, string Value);

public record CountryDto(int Id, string DisplayName);
