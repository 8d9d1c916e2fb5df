/*
 * Holds one action's settings as read-write properties, such as action kind, source and target
 * fields, prefix, suffix, content and case options, alongside two read-only derived strings and a
 * Cancelled flag.
 */
using Helium.Abstractions.Types;
using ZalreLia.Abstractions.Types;

namespace Helium.App.Features.ActionManager;

public interface IActionManagerHolder
{
    bool Cancelled { get; set; }
    
    ActionManagerActionType ActionType { get; set; }
    
    string Content { get; set; }
    
    string Prefix { get; set; }
    
    string Suffix { get; set; }
    
    /// <summary>
    /// A zero value in FieldType or FieldTypeTo means Rating, since ActionManagerFieldType has no
    /// Undefined member.
    /// </summary>
    ActionManagerFieldType FieldType { get; set; }
    
    ActionManagerFieldType FieldTypeTo { get; set; }

    ActionDeleteTagTypes DeleteTagType { get; set; }
    
    string ResultingText { get; }

    string DisplayName { get; }

    bool CaseSensitive { get; set; }
    
    CapitalizationType CapitalizationType { get; set; }
    
    ReleaseTypes SelectedReleaseType { get; set; }
    
    int SelectedRating { get; set; }
    
    float SelectedTemperature { get; set; }
}
