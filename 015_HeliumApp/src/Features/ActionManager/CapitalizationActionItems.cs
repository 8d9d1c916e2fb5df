using System.Collections.Generic;
using Helium.Abstractions.Types;

namespace Helium.App.Features.ActionManager;

/// <summary>
/// Lists the capitalization styles, pairing each CapitalizationType with the label shown for it.
/// Each instance holds its own list.
/// </summary>
public class CapitalizationActionItems
{
    public CapitalizationActionItems()
    {
        Items =
        [
            new CapitalizationActionItem
            {
                // The list runs in display order, not enum order; "User defined" is kept last.
                CapitalizationType = CapitalizationType.kCapitalizationLowercase,
                DisplayName = "Lowercase"
            },

            new CapitalizationActionItem
            {
                CapitalizationType = CapitalizationType.kCapitalizationSentence,
                DisplayName = "Sentence"
            },
            new CapitalizationActionItem
            {
                CapitalizationType = CapitalizationType.kCapitalizationUpper,
                DisplayName = "Uppercase"
            },
            new CapitalizationActionItem
            {
                CapitalizationType = CapitalizationType.kCapitalizationWord,
                DisplayName = "Word"
            },
            new CapitalizationActionItem
            {
                CapitalizationType = CapitalizationType.kUserDefined,
                DisplayName = "User defined"
            }
        ];
    }

    public List<CapitalizationActionItem> Items { get; set; }
}
