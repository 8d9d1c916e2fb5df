/*
 * Pairs a capitalization type with its display name.
 */
using Helium.Abstractions.Types;

namespace Helium.App.Features.ActionManager;

public class CapitalizationActionItem
{
    public CapitalizationType CapitalizationType { get; set; }
    public string? DisplayName { get; set; }
}
