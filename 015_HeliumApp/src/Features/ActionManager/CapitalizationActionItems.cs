/*
 * Builds the fixed list of five capitalization choices, each a CapitalizationType with a display
 * name, kept in the order Lowercase, Sentence, Uppercase, Word, User defined.
 */
using System.Collections.Generic;
using Helium.Abstractions.Types;

namespace Helium.App.Features.ActionManager;

public class CapitalizationActionItems
{
    /// <summary>
    /// Each construction makes a new list of new items, so edits to one instance's Items stay local
    /// to it.
    /// </summary>
    public CapitalizationActionItems()
    {
        Items =
        [
            new CapitalizationActionItem
            {
                CapitalizationType = CapitalizationType.Lowercase,
                DisplayName = "Lowercase"
            },

            new CapitalizationActionItem
            {
                CapitalizationType = CapitalizationType.Sentence,
                DisplayName = "Sentence"
            },
            new CapitalizationActionItem
            {
                CapitalizationType = CapitalizationType.Uppercase,
                DisplayName = "Uppercase"
            },
            new CapitalizationActionItem
            {
                CapitalizationType = CapitalizationType.Word,
                DisplayName = "Word"
            },
            new CapitalizationActionItem
            {
                CapitalizationType = CapitalizationType.UserDefined,
                DisplayName = "User defined"
            }
        ];
    }

    /// <summary>
    /// The public setter lets callers replace the whole list, not just edit its entries.
    /// </summary>
    public List<CapitalizationActionItem> Items { get; set; }
}
