/*
 * Hosts the AI assistant pane and creates its view model lazily on the first EnsureInitialized
 * call. That view model is fixed to premium or not when it is built, and this choice decides
 * whether the upgrade panel or the chat panel is shown. The input handlers send the message on
 * Enter, open and close the history popup, and keep the message list pinned to the bottom while
 * new content arrives.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Helium.App.Helpers;
using Helium.App.Features.PremiumVersionWindow;
using Helium.App.Infrastructure.Bootstrapper;
using Helium.Business.Interfaces;

namespace Helium.App.Features.AiAssistant;

/// <summary>
/// Interaction logic for AiAssistantPaneUserControl.xaml
/// </summary>
public partial class AiAssistantPaneUserControl : UserControl
{
    private AiAssistantViewModel _viewModel;
    
    public AiAssistantPaneUserControl()
    {
        InitializeComponent();
    }

    /// <summary>
    /// Builds the view model on first demand.
    /// </summary>
    public void EnsureInitialized()
    {
        // Later calls return here, so the view model and DataContext are built only once. The key
        // handler below treats a null _viewModel as not yet initialized.
        if (_viewModel != null)
        {
            return;
        }

        _viewModel = new AiAssistantViewModel(
            ServiceLocator.Instance.Resolve<IAiChatService>(),
            GeneralAppHelpers.IsPremiumVersion,
            UpgradeVersionWindow.ShowUpgradeVersionDialog,
            key => TranslationHelper.GetString(key, StringCasing.Normal));

        DataContext = _viewModel;

        // Visibility is set only once here, because IsPremium is fixed when the view model is
        // constructed.
        UnregisteredPanel.Visibility = _viewModel.IsPremium ? Visibility.Collapsed : Visibility.Visible;
        ChatPanel.Visibility = _viewModel.IsPremium ? Visibility.Visible : Visibility.Collapsed;
    }

    private void InputBox_PreviewKeyDown(object sender, KeyEventArgs e)
    {
        // Shift+Enter is left unhandled so the input box processes it normally. A plain Enter is
        // always marked handled, even when the command cannot run, so the box never receives it.
        if (e.Key != Key.Enter || Keyboard.Modifiers.HasFlag(ModifierKeys.Shift) || _viewModel == null)
        {
            return;
        }

        e.Handled = true;

        if (_viewModel.SendCommand.CanExecute(null))
        {
            _viewModel.SendCommand.Execute(null);
        }
    }

    private void HistoryButton_Click(object sender, RoutedEventArgs e)
    {
        HistoryPopup.IsOpen = true;
    }

    private void HistoryItem_Click(object sender, RoutedEventArgs e)
    {
        HistoryPopup.IsOpen = false;
    }

    private void MessagesScrollViewer_PreviewMouseWheel(object sender, MouseWheelEventArgs e)
    {
        // Scrolls by a third of the wheel delta, so a notch of 120 moves the offset by 40. Marking
        // the event handled stops the viewer's own wheel scrolling from also applying.
        MessagesScrollViewer.ScrollToVerticalOffset(MessagesScrollViewer.VerticalOffset - e.Delta / 3.0);
        e.Handled = true;
    }

    private void MessagesScrollViewer_ScrollChanged(object sender, ScrollChangedEventArgs e)
    {
        // Follow the stream only while the user is already at the bottom.
        var atBottom = e.VerticalOffset - e.VerticalChange + e.ViewportHeight >= e.ExtentHeight - e.ExtentHeightChange - 1.0;

        // atBottom rebuilds the position from before this change. With an old offset of 900, a
        // viewport of 100, an extent of 1000 and 50 added, 900 + 100 >= 999, so the view jumps to
        // the end.
        if (e.ExtentHeightChange > 0 && atBottom)
        {
            MessagesScrollViewer.ScrollToEnd();
        }
    }
}
