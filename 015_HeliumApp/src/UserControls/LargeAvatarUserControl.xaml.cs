/*
 * Declares five dependency properties (a name, an initial character, a background brush, an image
 * and an avatar flag), each wrapped by a plain property that reads and writes the registered
 * value. Values set from code, from markup or through bindings therefore share one store and raise
 * change notification.
 */
using System.Windows;
using System.Windows.Controls;

namespace Helium.App.UserControls;

public partial class LargeAvatarUserControl : UserControl
{
    public static readonly DependencyProperty VisualNameProperty = DependencyProperty.Register(
        nameof(VisualName), typeof(string), typeof(LargeAvatarUserControl), new PropertyMetadata(string.Empty));

    public static readonly DependencyProperty InitialCharProperty = DependencyProperty.Register(
        nameof(InitialChar), typeof(string), typeof(LargeAvatarUserControl), new PropertyMetadata(string.Empty));

    /// <summary>
    /// Defaults to a gray brush, so the control has a background before anything sets one.
    /// </summary>
    public static readonly DependencyProperty BackgroundColorProperty = DependencyProperty.Register(
        nameof(BackgroundColor), typeof(System.Windows.Media.Brush), typeof(LargeAvatarUserControl), 
        new PropertyMetadata(System.Windows.Media.Brushes.Gray));

    /// <summary>
    /// Typed as object so any image source or content can be assigned; null until set.
    /// </summary>
    public static readonly DependencyProperty AvatarImageProperty = DependencyProperty.Register(
        nameof(AvatarImage), typeof(object), typeof(LargeAvatarUserControl), new PropertyMetadata(null));

    /// <summary>
    /// Kept separately from AvatarImage; nothing here sets one from the other, so callers must keep
    /// both in step.
    /// </summary>
    public static readonly DependencyProperty HasAvatarProperty = DependencyProperty.Register(
        nameof(HasAvatar), typeof(bool), typeof(LargeAvatarUserControl), new PropertyMetadata(false));

    public LargeAvatarUserControl()
    {
        InitializeComponent();
    }

    public string VisualName
    {
        get => (string)GetValue(VisualNameProperty);
        set => SetValue(VisualNameProperty, value);
    }

    public string InitialChar
    {
        get => (string)GetValue(InitialCharProperty);
        set => SetValue(InitialCharProperty, value);
    }

    public System.Windows.Media.Brush BackgroundColor
    {
        get => (System.Windows.Media.Brush)GetValue(BackgroundColorProperty);
        set => SetValue(BackgroundColorProperty, value);
    }

    public object AvatarImage
    {
        get => GetValue(AvatarImageProperty);
        set => SetValue(AvatarImageProperty, value);
    }

    public bool HasAvatar
    {
        get => (bool)GetValue(HasAvatarProperty);
        set => SetValue(HasAvatarProperty, value);
    }
}
