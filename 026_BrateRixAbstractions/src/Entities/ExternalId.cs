/*
 * Pairs a PluginExternalIds key with its string identifier value.
 */
using BrateRix.Abstractions.Entities.Enums;

namespace BrateRix.Abstractions.Entities
{
    public class ExternalId
    {
        public PluginExternalIds Key{ get; set; }
        public string Value{ get; set; }
    }
}
