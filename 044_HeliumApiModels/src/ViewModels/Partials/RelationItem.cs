using Helium.Abstractions.Types;

namespace Helium.Api.Models.ViewModels.Partials
{
    /// <summary>
    /// RelationNameKey holds a translation key, not display text.
    /// </summary>
    public class RelationItem
    {
        public HeliumRelationTypes RelationType { get; set; }
        /// <summary>
        /// Relation name for display.
        /// </summary>
        public string RelationNameKey { get; set; }
    }
}
