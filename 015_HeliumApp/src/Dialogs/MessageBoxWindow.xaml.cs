/*
 * Shows a modal message window whose buttons follow the requested MessageBoxButton set, and
 * reports which button closed it. The constructor picks the owner, the visible buttons and a
 * fallback result. Every static helper ends in ShowMessageQuery, which builds the window, blocks
 * in ShowDialog and then reads the stored result. Each button handler stores its own result before
 * closing, so the fallback survives only when the window is closed some other way.
 */
using System;
using System.Windows;
using Helium.App.UserControls;

namespace Helium.App.Dialogs;

/// <summary>
/// The program's message box: a text and the buttons of a <see cref="MessageBoxButton"/> choice, shown modal over the
/// main window. <see cref="ShowMessageQuery"/> returns the button that closed it (Cancel, or No for Yes/No, when the
/// window is closed another way).
/// </summary>
public partial class MessageBoxWindow : ImBaseWindow
{
    /// <summary>
    /// Read by ShowMessageQuery once ShowDialog returns; the constructor seeds it and the button
    /// handlers overwrite it.
    /// </summary>
    private MessageBoxResult _result;

    public MessageBoxWindow(string message, string caption, MessageBoxButton buttons)
    {
        InitializeComponent();
        // The window is owned by the main window only when that window is already loaded;
        // otherwise it is centred on the screen.
        if (Application.Current?.MainWindow is { IsLoaded: true } main)
            Owner = main;
        else
            WindowStartupLocation = WindowStartupLocation.CenterScreen;
        Header = caption ?? string.Empty;
        Title = caption ?? string.Empty;
        MessageTextBlock.Text = message ?? string.Empty;
        // Yes/No and OK never show together: YesNo and YesNoCancel show Yes and No and hide OK,
        // while OK and OKCancel show OK alone.
        bool yesNo = buttons is MessageBoxButton.YesNo or MessageBoxButton.YesNoCancel;
        YesButton.Visibility = NoButton.Visibility = yesNo ? Visibility.Visible : Visibility.Collapsed;
        OkButton.Visibility = yesNo ? Visibility.Collapsed : Visibility.Visible;
        CancelButton.Visibility = buttons is MessageBoxButton.OKCancel or MessageBoxButton.YesNoCancel ? Visibility.Visible : Visibility.Collapsed;
        // Fallback for a close without a button: OK gives OK, YesNo gives No, and OKCancel or
        // YesNoCancel give Cancel.
        _result = buttons == MessageBoxButton.OK ? MessageBoxResult.OK : buttons == MessageBoxButton.YesNo ? MessageBoxResult.No : MessageBoxResult.Cancel;
    }

    public static void ShowMessage(string message)
    {
        ShowMessage(message, string.Empty);
    }

    public static void ShowMessage(string message, string caption)
    {
        ShowMessageQuery(message, caption, MessageBoxButton.OK);
    }

    public static void ShowMessage(string message, string caption, MessageBoxButton buttons)
    {
        ShowMessageQuery(message, caption, buttons);
    }

    public static MessageBoxResult ShowMessageQuery(string message, string caption, MessageBoxButton buttons)
    {
        var window = new MessageBoxWindow(message, caption, buttons);
        window.ShowDialog();
        return window._result;
    }

    /// <summary>Tells the user that <paramref name="source"/> failed and why.</summary>
    public static void ShowErrorMessage(string source, Exception ex)
    {
        // For example, source "Import" and the message "Access denied" show "Access denied", a
        // blank line, then "(Import)"; a null exception leaves the first part empty.
        ShowMessage($"{ex?.Message}\r\n\r\n({source})", "Error");
    }

    /// <summary>
    /// The result is stored before Window.Close runs, so ShowMessageQuery finds it once ShowDialog
    /// returns.
    /// </summary>
    private void Close(MessageBoxResult result)
    {
        _result = result;
        Close();
    }

    private void YesButton_OnClick(object sender, RoutedEventArgs e) => Close(MessageBoxResult.Yes);

    private void NoButton_OnClick(object sender, RoutedEventArgs e) => Close(MessageBoxResult.No);

    private void OkButton_OnClick(object sender, RoutedEventArgs e) => Close(MessageBoxResult.OK);

    private void CancelButton_OnClick(object sender, RoutedEventArgs e) => Close(MessageBoxResult.Cancel);
}
