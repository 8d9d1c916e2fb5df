/*
 * Highlights the play queue row whose PlayQueueIndex equals the global ActivePlayQueueIndex by
 * giving it PlayingTemplate.
 */
using Helium.App.Models;
using Helium.App.Models.Types;
using System.Windows;
using System.Windows.Controls;

namespace Helium.App.Selectors;

public class PqContainerSelector : StyleSelector
{
    public Style? PlayingTemplate { get; set; }
    
    public override Style? SelectStyle(object item, DependencyObject container)
    {
        var track = (HeliumTrack)item;

        var isActive = track.PlayQueueIndex == HeliumGlobal.Instance.ActivePlayQueueIndex;
        
        if (isActive)
            return PlayingTemplate;
        
        // Returning null leaves every non-playing row without a selected style.
        return null;
    }
}
