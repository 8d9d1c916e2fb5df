/*
 * Lists the web radio channels from the shared NodeBuilder.WebRadioChannels list through a view
 * model bound to the root control. Loading, refreshing and filtering each replace the view model's
 * Channels with a new collection built from that list. The list selection is copied into Selected,
 * which a double-click plays by URL and title.
 */
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Controls;
using System.Windows.Input;
using Helium.App.Classes;
using Helium.App.Infrastructure;
using Helium.App.Models.Classes;
using Helium.App.Types;
using Helium.App.ViewModels;

namespace Helium.App.UserControls;

public partial class TracklistWebRadioUserControl : UserControl
{
    private readonly WebRadioViewModel _webradioVm = new();

    public TracklistWebRadioUserControl()
    {
        InitializeComponent();
        // The root control exists only after InitializeComponent, so the binding is set here.
        WebRadioRootControl.DataContext = _webradioVm;
    }

    public void CreateChannels()
    {
        // Leaves Channels untouched while the shared list is still unloaded.
        if (NodeBuilder.WebRadioChannels == null) return;
        _webradioVm.Channels = new(NodeBuilder.WebRadioChannels);
    }

    public async Task RefreshWebradioChannelsAsync()
    {
        await NodeBuilder.ReadWebRadioChannelsAsync();
        _webradioVm.Channels = new(NodeBuilder.WebRadioChannels);
    }

    public void FilterWebRadioChannels(string filterString)
    {
        if (NodeBuilder.WebRadioChannels == null) return;
        // A null or empty filter restores the full list.
        if (string.IsNullOrEmpty(filterString))
        {
            _webradioVm.Channels = new(NodeBuilder.WebRadioChannels);
            return;
        }

        // Contains is case-sensitive, so "Jazz" does not match a title "jazz fm".
        var filtered = NodeBuilder.WebRadioChannels.Where(x => x.Title.Contains(filterString));
        _webradioVm.Channels = new(filtered);
    }

    private void WebradioListBox_OnSelectionChanged(object sender, SelectionChangedEventArgs e)
    {
        // The cast yields null when the selection is cleared, which the double-click handler
        // checks.
        _webradioVm.Selected = (WebRadioChannel)WebradioListBox.SelectedItem;
    }

    private void WebradioListBox_OnMouseDoubleClick(object sender, MouseButtonEventArgs e)
    {
        if (_webradioVm.Selected != null)
        {
            Infrastructure.Bootstrapper.ServiceLocator.Instance.BassPlayer.PlayUrl(_webradioVm.Selected.Url, _webradioVm.Selected.Title);
        }
    }
}
