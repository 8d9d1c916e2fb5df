/*
 * Shows a single icon glyph in GlyphLabel, driven by three dependency properties whose change
 * callbacks write straight onto that label. Size sets the font size, and IsLight picks one of two
 * StyleHelper brushes for the foreground. GlyphType selects a string resource key through a
 * switch, and that string becomes the label text. The callbacks run only when a value differs from
 * its previous one, so a control left at its defaults keeps whatever the XAML gave the label.
 * SetBackgroundColor is the only other way in, and it writes the label background directly.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using Helium.App.Helpers;

namespace Helium.App.UserControls;

/// <summary>
///     Interaction logic for GlyphControl.xaml
/// </summary>
public partial class GlyphControl
{
    /// <summary>
    /// The default is false, so IsLightCallback first runs only when IsLight becomes true. Until
    /// then the foreground is whatever the XAML assigns, not StyleHelper.SmallGlyphColor.
    /// </summary>
    public static readonly DependencyProperty IsLightProperty = DependencyProperty
        .Register("IsLight", typeof(Boolean), typeof(GlyphControl), new PropertyMetadata(false, IsLightCallback));

    /// <summary>
    /// With a default of None, a freshly created control shows no resource glyph until GlyphType is
    /// set to a value that has a case in CallBack.
    /// </summary>
    public static readonly DependencyProperty GlyphTypeProperty = DependencyProperty
        .Register("GlyphType", typeof(GlyphTypes), typeof(GlyphControl), new PropertyMetadata(GlyphTypes.None, CallBack));

    /// <summary>
    /// The default of 16.0 means that setting Size to 16 on a new control fires no callback.
    /// GlyphLabel.FontSize then stays at its XAML value. Setting 20 and then 16 does push 16
    /// through.
    /// </summary>
    public static readonly DependencyProperty SizeProperty = DependencyProperty.Register("Size",
        typeof(Double), typeof(GlyphControl), new PropertyMetadata(16.0, CallBackSize));

    public GlyphControl()
    {
        InitializeComponent();
    }

    private void ChangeGlyph(string glyph)
    {
        // FindResource searches this control's resources, then its ancestors' and then the
        // application's, and throws if the key is not found anywhere. A missing or renamed glyph
        // resource therefore fails at the moment its GlyphType is set.
        var resource = FindResource(glyph);
        // The as-cast yields null instead of throwing when the resource exists but is not a
        // string.
        GlyphLabel.Text = resource as string;
    }

    public bool IsLight
    {
        get => (Boolean)GetValue(IsLightProperty);
        set => SetValue(IsLightProperty, value);
    }

    public GlyphTypes GlyphType
    {
        get => (GlyphTypes)GetValue(GlyphTypeProperty);
        set => SetValue(GlyphTypeProperty, value);
    }

    public double Size
    {
        get => (Double)GetValue(SizeProperty);
        set => SetValue(SizeProperty, value);
    }

    public void SetBackgroundColor(System.Windows.Media.Brush color)
    {
        // This is a plain method rather than a dependency property, so neither styles nor bindings
        // can drive the background. Each call overwrites the label's local Background value.
        GlyphLabel.Background = color;
    }

    /// <summary>
    /// Registered only on SizeProperty, so d is normally a GlyphControl. The pattern check just
    /// skips any other object.
    /// </summary>
    private static void CallBackSize(DependencyObject d, DependencyPropertyChangedEventArgs e)
    {
        if (d is GlyphControl glyphControl)
        {
            var newValue = (double)e.NewValue;
            // The label's font size is the glyph's drawn size, because the glyph is text.
            glyphControl.GlyphLabel.FontSize = newValue;
        }
    }

    private static void IsLightCallback(DependencyObject d, DependencyPropertyChangedEventArgs e)
    {
        if (d is GlyphControl glyphControl)
        {
            
            // true selects StyleHelper.SmallGlyphColorLight and false selects
            // StyleHelper.SmallGlyphColor. Because of the change-only rule, the false brush is
            // applied only after a switch back from true.
            glyphControl.GlyphLabel.Foreground = (bool)e.NewValue ? StyleHelper.SmallGlyphColorLight : StyleHelper.SmallGlyphColor;
        }
        
    }

    private static void CallBack(DependencyObject d, DependencyPropertyChangedEventArgs e)
    {
        if (d is GlyphControl glyphControl)
        {
            var newValue = (GlyphTypes)e.NewValue;
            // Each case hands ChangeGlyph a distinct resource key, and most keys differ from the
            // enum name, so the mapping has to be kept in step with the resource dictionary by
            // hand. None, and any value without a case, falls through and leaves the previous
            // glyph text in place.
            switch (newValue)
            {
                case GlyphTypes.Capitalizer:
                {
                    // The key names here do not follow the enum names. Capitalizer and
                    // AutoSortOrder, for example, use font-size and textbox keys.
                    glyphControl.ChangeGlyph("GlyphFontSize");
                    break;
                }
                case GlyphTypes.AutoSortOrder:
                {
                    glyphControl.ChangeGlyph("GlyphTextbox");
                    break;
                }
                case GlyphTypes.Reload:
                {
                    // Reload and ReloadSmall, further down, use separate keys, so each can be
                    // restyled on its own.
                    glyphControl.ChangeGlyph("GlyphReload");
                    break;
                }
                case GlyphTypes.LSB:
                {
                    // LSB and RSB map to the left and right position keys and form a mirrored
                    // pair.
                    glyphControl.ChangeGlyph("GlyphPositionLeft");
                    break;
                }
                case GlyphTypes.RSB:
                {
                    glyphControl.ChangeGlyph("GlyphPositionRight");
                    break;
                }
                case GlyphTypes.Grid:
                {
                    // Grid uses GlyphGrid, while AlbumDetailsView below uses the different key
                    // GlyphGridLayout.
                    glyphControl.ChangeGlyph("GlyphGrid");
                    break;
                }
                case GlyphTypes.Cards:
                {
                    glyphControl.ChangeGlyph("GlyphGroup");
                    break;
                }
                case GlyphTypes.Flow:
                {
                    glyphControl.ChangeGlyph("GlyphColumns");
                    break;
                }
                case GlyphTypes.Split:
                {
                    glyphControl.ChangeGlyph("GlyphLayout1By4");
                    break;
                }
                case GlyphTypes.Tracklist:
                {
                    glyphControl.ChangeGlyph("GlyphRows");
                    break;
                }
                case GlyphTypes.Edit:
                {
                    glyphControl.ChangeGlyph("GlyphEdit");
                    break;
                }
                case GlyphTypes.Clock:
                {
                    glyphControl.ChangeGlyph("GlyphClock");
                    break;
                }
                case GlyphTypes.ZoomIn:
                {
                    // ZoomIn and ZoomOut each have their own key, and View below uses a third one,
                    // GlyphZoom.
                    glyphControl.ChangeGlyph("GlyphZoomIn");
                    break;
                }
                case GlyphTypes.ZoomOut:
                {
                    glyphControl.ChangeGlyph("GlyphZoomOut");
                    break;
                }
                case GlyphTypes.TotalTracks:
                {
                    glyphControl.ChangeGlyph("GlyphParametersByteArray");
                    break;
                }
                case GlyphTypes.AutoIncTrack:
                {
                    glyphControl.ChangeGlyph("GlyphParameterInteger");
                    break;
                }
                case GlyphTypes.Folder:
                {
                    // Folder and FolderOpen are separate keys, so switching GlyphType between them
                    // swaps the text in place.
                    glyphControl.ChangeGlyph("GlyphFolder");
                    break;
                }
                case GlyphTypes.Web:
                {
                    glyphControl.ChangeGlyph("GlyphGlobeOutline");
                    break;
                }
                case GlyphTypes.Playlist:
                {
                    glyphControl.ChangeGlyph("GlyphPlaylist");
                    break;
                }
                case GlyphTypes.View:
                {
                    glyphControl.ChangeGlyph("GlyphZoom");
                    break;
                }
                case GlyphTypes.Delete:
                {
                    glyphControl.ChangeGlyph("GlyphDelete");
                    break;
                }
                case GlyphTypes.Paste:
                {
                    glyphControl.ChangeGlyph("GlyphPaste");
                    break;
                }
                case GlyphTypes.ChevronUp:
                {
                    // The chevron pair, the Up/Down pair and ArrowDown resolve to five different
                    // keys. ArrowDown uses GlyphArrow60Down, not the GlyphArrowDown key that Down
                    // uses.
                    glyphControl.ChangeGlyph("GlyphArrowChevronUp");
                    break;
                }
                case GlyphTypes.ChevronDown:
                {
                    glyphControl.ChangeGlyph("GlyphArrowChevronDown");
                    break;
                }
                case GlyphTypes.FolderOpen:
                {
                    glyphControl.ChangeGlyph("GlyphFolderOpen");
                    break;
                }
                case GlyphTypes.Gear:
                {
                    glyphControl.ChangeGlyph("GlyphGear");
                    break;
                }
                case GlyphTypes.Picture:
                {
                    glyphControl.ChangeGlyph("GlyphImage");
                    break;
                }
                case GlyphTypes.Circle:
                {
                    glyphControl.ChangeGlyph("GlyphCircle");
                    break;
                }
                case GlyphTypes.Up:
                {
                    glyphControl.ChangeGlyph("GlyphArrowUp");
                    break;
                }
                case GlyphTypes.Down:
                {
                    glyphControl.ChangeGlyph("GlyphArrowDown");
                    break;
                }
                case GlyphTypes.Plus:
                {
                    glyphControl.ChangeGlyph("GlyphPlus");
                    break;
                }
                case GlyphTypes.Minus:
                {
                    glyphControl.ChangeGlyph("GlyphMinus");
                    break;
                }
                case GlyphTypes.Bold:
                {
                    // The text-formatting values, from Bold through Unlink, each point at their
                    // own editor-style key.
                    glyphControl.ChangeGlyph("GlyphBold");
                    break;
                }
                case GlyphTypes.Italic:
                {
                    glyphControl.ChangeGlyph("GlyphItalic");
                    break;
                }
                case GlyphTypes.Underline:
                {
                    glyphControl.ChangeGlyph("GlyphUnderline");
                    break;
                }
                case GlyphTypes.ClearFormatting:
                {
                    glyphControl.ChangeGlyph("GlyphClearCss");
                    break;
                }
                case GlyphTypes.Link:
                {
                    glyphControl.ChangeGlyph("GlyphHyperlink");
                    break;
                }
                case GlyphTypes.Unlink:
                {
                    glyphControl.ChangeGlyph("GlyphHyperlinkRemove");
                    break;
                }
                case GlyphTypes.SmartPlay:
                {
                    glyphControl.ChangeGlyph("GlyphRotate");
                    break;
                }
                case GlyphTypes.Details:
                {
                    glyphControl.ChangeGlyph("GlyphLayoutSideBySide");
                    break;
                }
                case GlyphTypes.Templates:
                {
                    glyphControl.ChangeGlyph("GlyphFile");
                    break;
                }
                case GlyphTypes.Codes:
                {
                    glyphControl.ChangeGlyph("GlyphFileProgramming");
                    break;
                }
                case GlyphTypes.ArrowDown:
                {
                    glyphControl.ChangeGlyph("GlyphArrow60Down");
                    break;
                }
                case GlyphTypes.AlbumDetailsView:
                {
                    glyphControl.ChangeGlyph("GlyphGridLayout");
                    break;
                }
                case GlyphTypes.Fullscreen:
                {
                    // Fullscreen and FullscreenRestore map to the enter and exit keys of one pair.
                    glyphControl.ChangeGlyph("GlyphFullScreen");
                    break;
                }
                case GlyphTypes.FullscreenRestore:
                {
                    glyphControl.ChangeGlyph("GlyphFullScreenExit");
                    break;
                }
                case GlyphTypes.Checkmark:
                {
                    glyphControl.ChangeGlyph("GlyphCheck");
                    break;
                }
                case GlyphTypes.GlyphFileHorizontal:
                {
                    // These two enum values carry the Glyph prefix, so their names are identical
                    // to their resource keys.
                    glyphControl.ChangeGlyph("GlyphFileHorizontal");
                    break;
                }
                case GlyphTypes.GlyphInformation:
                {
                    glyphControl.ChangeGlyph("GlyphInformation");
                    break;
                }
                case GlyphTypes.Artist:
                {
                    glyphControl.ChangeGlyph("GlyphUser");
                    break;
                }
                case GlyphTypes.Close:
                {
                    glyphControl.ChangeGlyph("GlyphClose");
                    break;
                }
                case GlyphTypes.Fn2tGuess:
                {
                    glyphControl.ChangeGlyph("GlyphFormulaFx");
                    break;
                }
                case GlyphTypes.Fn2tReplace:
                {
                    glyphControl.ChangeGlyph("GlyphReplaceAll");
                    break;
                }
                case GlyphTypes.More:
                {
                    glyphControl.ChangeGlyph("GlyphMoreHorizontal");
                    break;
                }
                case GlyphTypes.H1:
                {
                    // H1, H2 and H3 map to GlyphH1, GlyphH2 and GlyphH3 one to one.
                    glyphControl.ChangeGlyph("GlyphH1");
                    break;
                }
                case GlyphTypes.H2:
                {
                    glyphControl.ChangeGlyph("GlyphH2");
                    break;
                }
                case GlyphTypes.H3:
                {
                    glyphControl.ChangeGlyph("GlyphH3");
                    break;
                }
                case GlyphTypes.Preview:
                {
                    glyphControl.ChangeGlyph("GlyphPreview");
                    break;
                }
                case GlyphTypes.ReloadSmall:
                {
                    // Last case. A new enum value needs its own case here, or setting it changes
                    // nothing.
                    glyphControl.ChangeGlyph("GlyphReloadSmall");
                    break;
                }
            }
        }
    }
}
