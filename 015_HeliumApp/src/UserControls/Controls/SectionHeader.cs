using System.Windows;
using System.Windows.Controls;

namespace Helium.App.UserControls.Controls;

/// <summary>
/// The title line of a page section (the charts page): its Header in bold, larger than the text below it.
/// </summary>
public class SectionHeader : HeaderedContentControl
{
    static SectionHeader()
    {
        FontSizeProperty.OverrideMetadata(typeof(SectionHeader), new FrameworkPropertyMetadata(18.0));
        FontWeightProperty.OverrideMetadata(typeof(SectionHeader), new FrameworkPropertyMetadata(FontWeights.Bold));
    }
}
