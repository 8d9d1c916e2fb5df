using System.Collections.Generic;

namespace Helium.App.ViewModels
{
    /// <summary>
    /// A single credit row on a track's Appears on panel: the role on the left
    /// and the list of representative person clusters on the right. Most rows
    /// have one person; rows with multiple clusters render as stacked names.
    /// </summary>
    public sealed record TrackCreditRow(string Role, IReadOnlyList<TrackCreditPerson> People);
}
