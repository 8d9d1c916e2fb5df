using System.Windows;
using System.Windows.Controls;
using System.Windows.Threading;
using Helium.App.Helpers;
using Telerik.Windows.Controls;

namespace Helium.App.Features.McpServer;

/// <summary>
/// Confirmation window listing the tag changes an MCP caller wants to make. The caller gets
/// nothing until the user explicitly applies.
/// </summary>
public partial class McpConfirmChangesWindow : RadWindow
{
    /// <summary>
    /// After five minutes with no answer the window closes as a rejection, so an MCP call never
    /// waits on the user indefinitely.
    /// </summary>
    private static readonly TimeSpan AutoRejectAfter = TimeSpan.FromMinutes(5);

    private readonly DispatcherTimer _timeoutTimer;

    private McpConfirmChangesWindow(IReadOnlyList<McpTagChangePreview> changes)
    {
        InitializeComponent();
        Owner = Application.Current.MainWindow;

        ChangesGrid.ItemsSource = changes;
        // The summary format takes the change count, then the number of distinct tracks; three
        // changes across two tracks give 3 and 2.
        SummaryTb.Text = string.Format(
            TranslationHelper.GetString("McpConfirmSummary", StringCasing.Normal),
            changes.Count,
            changes.Select(c => c.TrackId).Distinct().Count());

        _timeoutTimer = new DispatcherTimer { Interval = AutoRejectAfter };
        // Timeout goes through the same path as Reject, so it stops the timer and reports false.
        _timeoutTimer.Tick += (_, _) => CloseWithResult(false);
    }

    /// <summary>
    /// Shows the confirmation window and returns whether the user chose to apply the changes.
    /// Closing the window without explicitly applying counts as a rejection.
    /// </summary>
    public static bool Confirm(IReadOnlyList<McpTagChangePreview> changes)
    {
        var window = new McpConfirmChangesWindow(changes);
        window.ShowDialog();

        // DialogResult is null when the window is closed another way, which counts as a rejection.
        return window.DialogResult == true;
    }

    private void CloseWithResult(bool result)
    {
        // The timer is stopped first so a Tick cannot fire on a window that has already closed.
        _timeoutTimer.Stop();
        DialogResult = result;
        Close();
    }

    private void ApplyButton_OnClick(object sender, RoutedEventArgs e)
    {
        CloseWithResult(true);
    }

    private void RejectButton_OnClick(object sender, RoutedEventArgs e)
    {
        CloseWithResult(false);
    }

    private void McpConfirmChangesWindow_OnLoaded(object sender, RoutedEventArgs e)
    {
        BringToFront();
        // The timer starts on Loaded, so the five minutes count from when the window appears, not
        // from construction.
        _timeoutTimer.Start();
    }
}
