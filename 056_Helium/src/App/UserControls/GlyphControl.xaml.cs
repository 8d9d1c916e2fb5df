/*
 * Shows one icon glyph as text in GlyphLabel, driven by three dependency properties. Setting
 * GlyphType runs CallBack, which maps the enum value to a resource key and passes it to
 * ChangeGlyph. ChangeGlyph looks that key up with FindResource and puts the found string into the
 * label. IsLight swaps the label's foreground between two StyleHelper brushes, and Size sets the
 * label's font size. All three act only through their change callbacks, so a property left at its
 * default never touches the label, and the XAML settings stay in force.
 */
using Helium.App.Helpers;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace Helium.App.UserControls;

public partial class GlyphControl
{
    #region Variables 

    /// <summary>
    /// Defaults to false. WPF calls IsLightCallback only when the value changes, so code sets the
    /// foreground only once IsLight has been set to true at least once.
    /// </summary>
    public static readonly DependencyProperty IsLightProperty = DependencyProperty.Register(nameof(IsLight), typeof(bool), typeof(GlyphControl),
    new PropertyMetadata(false, IsLightCallback));

    /// <summary>
    /// The default None has no case in CallBack, so a control whose GlyphType is never set keeps
    /// whatever text the XAML gives GlyphLabel.
    /// </summary>
    public static readonly DependencyProperty GlyphTypeProperty = DependencyProperty.Register(nameof(GlyphType), typeof(GlyphTypes), typeof(GlyphControl),
    new PropertyMetadata(GlyphTypes.None, CallBack));

    /// <summary>
    /// CallBackSize never pushes the default 16.0 to GlyphLabel.FontSize; only a different value is
    /// applied, e.g. Size = 24 sets the font size to 24.
    /// </summary>
    public static readonly DependencyProperty SizeProperty = DependencyProperty.Register(nameof(Size), typeof(double), typeof(GlyphControl),
    new PropertyMetadata(16.0, CallBackSize));

    #endregion

    #region Init

    public GlyphControl()
    {
        InitializeComponent();
    }

    #endregion

    #region Functions

    /// <summary>
    /// Looks the key up through the element's resource chain. FindResource throws when no resource
    /// has that key, and a resource that is not a string leaves Text null through the as cast. Each
    /// key that CallBack passes must therefore name a string resource reachable from this control.
    /// </summary>
    private void ChangeGlyph(string glyph)
    {
        object glyphObject = FindResource(glyph);
        GlyphLabel.Text = glyphObject as string;
    }

    #endregion

    #region Getter/Setter
    
    public bool IsLight
    {
        get => (bool)GetValue(IsLightProperty);
        set => SetValue(IsLightProperty, value);
    }

    public GlyphTypes GlyphType
    {
        get => (GlyphTypes)GetValue(GlyphTypeProperty);
        set => SetValue(GlyphTypeProperty, value);
    }

    public double Size
    {
        get => (double)GetValue(SizeProperty);
        set => SetValue(SizeProperty, value);
    }

    /// <summary>
    /// Sets only the label's background. This is a plain method rather than a dependency property,
    /// so the value cannot be bound or set from a style.
    /// </summary>
    public void SetBackgroundColor(Brush color)
    {
        GlyphLabel.Background = color;
    }

    #endregion

    #region Callback

    /// <summary>
    /// Copies the new Size straight onto the label's font size, so the glyph scales with Size; the
    /// control's own width and height are not changed here.
    /// </summary>
    private static void CallBackSize(DependencyObject d, DependencyPropertyChangedEventArgs e)
    {
        if (d is GlyphControl control)
        {
            var newSize = (double)e.NewValue;
            control.GlyphLabel.FontSize = newSize;
        }
    }

    /// <summary>
    /// True selects StyleHelper.SmallGlyphColorLight and false selects StyleHelper.SmallGlyphColor.
    /// Setting IsLight back to false after true therefore applies the non-light brush rather than
    /// restoring the XAML foreground.
    /// </summary>
    private static void IsLightCallback(DependencyObject d, DependencyPropertyChangedEventArgs e)
    {
        if (d is GlyphControl control)
        {
            var value = (bool)e.NewValue;
            control.GlyphLabel.Foreground = value ?
                StyleHelper.SmallGlyphColorLight : StyleHelper.SmallGlyphColor;
        }
    }

    /// <summary>
    /// Runs on each change of GlyphType, maps the new value to a resource key and calls ChangeGlyph
    /// on that instance. Any value without a case, including None, leaves the current text
    /// unchanged, so switching from a glyph to None keeps the old glyph showing.
    /// </summary>
    private static void CallBack(DependencyObject d, DependencyPropertyChangedEventArgs e)
    {
        if (d is not GlyphControl control)
        {
            return;
        }

        var newGlyphType = (GlyphTypes)e.NewValue;

        // Each case writes out its key rather than building it from the enum name, and several
        // keys differ from the name (Capitalizer uses GlyphFontSize, Cards uses GlyphGroup). A new
        // GlyphTypes member shows nothing until it has a case here and a matching string resource.
        switch (newGlyphType)
        {
            case GlyphTypes.Capitalizer:
                control.ChangeGlyph("GlyphFontSize");
                break;
            case GlyphTypes.AutoSortOrder:
                control.ChangeGlyph("GlyphTextbox");
                break;
            case GlyphTypes.Reload:
                control.ChangeGlyph("GlyphReload");
                break;
            case GlyphTypes.LSB:
                control.ChangeGlyph("GlyphPositionLeft");
                break;
            case GlyphTypes.RSB:
                control.ChangeGlyph("GlyphPositionRight");
                break;
            case GlyphTypes.Grid:
                control.ChangeGlyph("GlyphGrid");
                break;
            case GlyphTypes.Cards:
                control.ChangeGlyph("GlyphGroup");
                break;
            case GlyphTypes.Flow:
                control.ChangeGlyph("GlyphColumns");
                break;
            case GlyphTypes.Split:
                control.ChangeGlyph("GlyphLayout1By4");
                break;
            case GlyphTypes.Tracklist:
                control.ChangeGlyph("GlyphRows");
                break;
            case GlyphTypes.Edit:
                control.ChangeGlyph("GlyphEdit");
                break;
            case GlyphTypes.Clock:
                control.ChangeGlyph("GlyphClock");
                break;
            case GlyphTypes.ZoomIn:
                control.ChangeGlyph("GlyphZoomIn");
                break;
            case GlyphTypes.ZoomOut:
                control.ChangeGlyph("GlyphZoomOut");
                break;
            case GlyphTypes.TotalTracks:
                control.ChangeGlyph("GlyphParametersByteArray");
                break;
            case GlyphTypes.AutoIncTrack:
                control.ChangeGlyph("GlyphParameterInteger");
                break;
            case GlyphTypes.Folder:
                control.ChangeGlyph("GlyphFolder");
                break;
            case GlyphTypes.Web:
                control.ChangeGlyph("GlyphGlobeOutline");
                break;
            case GlyphTypes.Playlist:
                control.ChangeGlyph("GlyphPlaylist");
                break;
            case GlyphTypes.View:
                control.ChangeGlyph("GlyphZoom");
                break;
            case GlyphTypes.Delete:
                control.ChangeGlyph("GlyphDelete");
                break;
            case GlyphTypes.Paste:
                control.ChangeGlyph("GlyphPaste");
                break;
            case GlyphTypes.ChevronUp:
                control.ChangeGlyph("GlyphArrowChevronUp");
                break;
            case GlyphTypes.ChevronDown:
                control.ChangeGlyph("GlyphArrowChevronDown");
                break;
            case GlyphTypes.FolderOpen:
                control.ChangeGlyph("GlyphFolderOpen");
                break;
            case GlyphTypes.Gear:
                control.ChangeGlyph("GlyphGear");
                break;
            case GlyphTypes.Picture:
                control.ChangeGlyph("GlyphImage");
                break;
            case GlyphTypes.Circle:
                control.ChangeGlyph("GlyphCircle");
                break;
            case GlyphTypes.Up:
                control.ChangeGlyph("GlyphArrowUp");
                break;
            case GlyphTypes.Down:
                control.ChangeGlyph("GlyphArrowDown");
                break;
            case GlyphTypes.Plus:
                control.ChangeGlyph("GlyphPlus");
                break;
            case GlyphTypes.Minus:
                control.ChangeGlyph("GlyphMinus");
                break;
            case GlyphTypes.Bold:
                control.ChangeGlyph("GlyphBold");
                break;
            case GlyphTypes.Italic:
                control.ChangeGlyph("GlyphItalic");
                break;
            case GlyphTypes.Underline:
                control.ChangeGlyph("GlyphUnderline");
                break;
            case GlyphTypes.ClearFormatting:
                control.ChangeGlyph("GlyphClearCss");
                break;
            case GlyphTypes.Link:
                control.ChangeGlyph("GlyphHyperlink");
                break;
            case GlyphTypes.Unlink:
                control.ChangeGlyph("GlyphHyperlinkRemove");
                break;
            case GlyphTypes.SmartPlay:
                control.ChangeGlyph("GlyphRotate");
                break;
            case GlyphTypes.Details:
                control.ChangeGlyph("GlyphLayoutSideBySide");
                break;
            case GlyphTypes.Templates:
                control.ChangeGlyph("GlyphFile");
                break;
            case GlyphTypes.Codes:
                control.ChangeGlyph("GlyphFileProgramming");
                break;
            case GlyphTypes.ArrowDown:
                control.ChangeGlyph("GlyphArrow60Down");
                break;
            case GlyphTypes.AlbumDetailsView:
                control.ChangeGlyph("GlyphGridLayout");
                break;
            case GlyphTypes.Fullscreen:
                control.ChangeGlyph("GlyphFullScreen");
                break;
            case GlyphTypes.FullscreenRestore:
                control.ChangeGlyph("GlyphFullScreenExit");
                break;
            case GlyphTypes.Checkmark:
                control.ChangeGlyph("GlyphCheck");
                break;
            // GlyphFileHorizontal and GlyphInformation are the only members whose names equal
            // their resource keys; the others drop or change the Glyph prefix.
            case GlyphTypes.GlyphFileHorizontal:
                control.ChangeGlyph("GlyphFileHorizontal");
                break;
            case GlyphTypes.GlyphInformation:
                control.ChangeGlyph("GlyphInformation");
                break;
            case GlyphTypes.Artist:
                control.ChangeGlyph("GlyphUser");
                break;
            case GlyphTypes.Close:
                control.ChangeGlyph("GlyphClose");
                break;
            case GlyphTypes.Fn2tGuess:
                control.ChangeGlyph("GlyphFormulaFx");
                break;
            case GlyphTypes.Fn2tReplace:
                control.ChangeGlyph("GlyphReplaceAll");
                break;
            case GlyphTypes.More:
                control.ChangeGlyph("GlyphMoreHorizontal");
                break;
            case GlyphTypes.H1:
                control.ChangeGlyph("GlyphH1");
                break;
            case GlyphTypes.H2:
                control.ChangeGlyph("GlyphH2");
                break;
            case GlyphTypes.H3:
                control.ChangeGlyph("GlyphH3");
                break;
            case GlyphTypes.Preview:
                control.ChangeGlyph("GlyphPreview");
                break;
            // ReloadSmall has its own key, separate from Reload's GlyphReload, so the two can hold
            // different glyph strings.
            case GlyphTypes.ReloadSmall:
                control.ChangeGlyph("GlyphReloadSmall");
                break;
        }
    }

    #endregion
}
