/*
 * Pairs a HeliumRelationTypes value with a RelationNameKey string.
 */
using Helium.Abstractions.Types;

namespace Helium.Api.Models.V4.ViewModels.Partials
{
    public class RelationItem
    {
        public HeliumRelationTypes RelationType { get; set; }

        public string RelationNameKey { get; set; }
    }
}
