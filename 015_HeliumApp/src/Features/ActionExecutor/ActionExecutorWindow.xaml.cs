/*
 * Runs a saved set of actions as one script while showing progress, then announces the outcome and
 * closes. A caller first passes the action list as JSON to SetTemplate, which fills the shared
 * template. The Loaded handler later reads that template, builds its script and hands it to the
 * action executor. Progress text from the executor goes into the ring's subtitle, and the result
 * is broadcast through the event aggregator.
 */
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using Helium.App.Dialogs;
using Helium.App.Features.ActionManager;
using Helium.App.Helpers;
using Helium.App.Infrastructure.Bootstrapper;
using Helium.App.Infrastructure.Events;
using Helium.App.UserControls;
using Helium.Business;

namespace Helium.App.Features.ActionExecutor
{
    /// <summary>
    /// Interaction logic for ActionExecutorWindow.xaml
    /// </summary>
    public partial class ActionExecutorWindow
    {
        private readonly ActionManagerTemplate _template = new ActionManagerTemplate();
        public ActionExecutorWindow()
        {
            InitializeComponent();
            base.Owner = (System.Windows.Controls.ContentControl)Application.Current.MainWindow;
        }

        /// <summary>
        /// Replaces the template's action list with the holders parsed from json. It must run
        /// before the window loads, because the Loaded handler reads this list.
        /// </summary>
        public void SetTemplate(string json)
        {
            _template.SelectedActions = new System.Collections.ObjectModel.ObservableCollection<ActionManager.IActionManagerHolder>(ActionManagerViewModel.ParseActionJson(json));
        }

        private async void ImBaseWindow_Loaded(object sender, RoutedEventArgs e)
        {
            TotalProgressRing.ActivateIndeterminate();
            var texts = string.Join(", ", _template.SelectedActions.Select(a => a.DisplayName));
            TotalProgressRing.SetSubtitleText("Executing: " + texts);
            TotalProgressRing.ToggleSubtitle(true);

            // Yields once so the ring and subtitle set above can render before the script starts.
            await Task.Yield();
            try
            {
                var result = await ActionManager.ActionExecutor.RunScript(_template.GetScript(), progressCallback: text =>
                {
                    GeneralAppHelpers.InvokeOnUiThread(() =>
                    {
                        TotalProgressRing.SetSubtitleText(text);
                    });
                });
                await ServiceLocator.Instance.EventAggregator.PublishAsync(new ActionExecutedEvent() { Success = result });
                Close();
            }
            catch (System.Exception ex)
            {
                // On failure nothing is published, and the window stays open after the message.
                MessageBoxWindow.ShowMessage("Unable to perform action:\n" + ex.Message);
                ServiceLocator.Instance.Log.Error("Unable to execute action: " + ex.Message, ex);
            }
        }
    }
}
