using System;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using Helium.App.UserControls;

namespace Helium.App.Dialogs;

/// <summary>
/// A modal progress window for a long job of <see cref="Steps"/> steps: when shown it runs <see cref="ExecAction"/>
/// off the UI thread with a progress (the step reached) and a cancellation token that Cancel sets, and closes when the
/// job ends. A cancelled job ends quietly; a failed one is shown.
/// </summary>
public partial class ProgressDialog : ImBaseWindow
{
    private readonly CancellationTokenSource _cts = new();

    public ProgressDialog()
    {
        InitializeComponent();
        Owner = Application.Current.MainWindow;
    }

    /// <summary>The job: reports the step reached through the progress and stops when the token is cancelled.</summary>
    public event Action<IProgress<int>, CancellationToken> ExecAction;

    public int Steps { get; set; }

    public string ProgressText
    {
        get => ProgressTextBlock.Text;
        set => ProgressTextBlock.Text = value;
    }

    private async void ProgressDialog_OnLoaded(object sender, RoutedEventArgs e)
    {
        ProgressBar.Maximum = Math.Max(1, Steps);
        var progress = new Progress<int>(step => ProgressBar.Value = step + 1);
        var action = ExecAction;
        try
        {
            if (action != null)
                await Task.Run(() => action(progress, _cts.Token));
        }
        catch (OperationCanceledException)
        {
        }
        catch (Exception ex)
        {
            MessageBoxWindow.ShowErrorMessage(GetType().FullName, ex);
        }
        Close();
    }

    private void CancelButton_OnClick(object sender, RoutedEventArgs e)
    {
        CancelButton.IsEnabled = false;
        _cts.Cancel();
    }
}
