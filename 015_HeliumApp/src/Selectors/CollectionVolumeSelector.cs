/*
 * Picks the data template for a list entry from its CollectionItemType, returning
 * CollectionTemplate for collections and VolumeTemplate for volumes.
 */
using Helium.App.Features.SelectVolume;
using Helium.App.UserControls;
using System.Windows;
using System.Windows.Controls;

namespace Helium.App.Selectors;

public class CollectionVolumeSelector : DataTemplateSelector
{
    public DataTemplate CollectionTemplate { get; set; }
    public DataTemplate VolumeTemplate { get; set; }
    public override DataTemplate SelectTemplate(object item, DependencyObject container)
    {
        // A null item or an item of any other type gets no template.
        if (item is not CollectionVolumeItem collectionVolume)
            return null;

        if (collectionVolume.CollectionItemType == CollectionItemType.Collection)
            return CollectionTemplate;

        if (collectionVolume.CollectionItemType == CollectionItemType.Volume)
            return VolumeTemplate;

        // Any CollectionItemType value other than Collection or Volume also yields null.
        return null;
    }
}
