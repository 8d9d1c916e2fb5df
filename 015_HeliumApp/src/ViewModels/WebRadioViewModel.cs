/*
 * Backs a web radio channel list with a selected channel and three commands: add, edit and remove.
 * Add and edit open a channel dialog and act only when it returns true. Each command then builds a
 * business object from locator services, calls its add, update or delete method, and publishes the
 * matching created, updated or removed event. Edit and remove act on the current selection. This
 * class never rebuilds or changes Channels after a command runs.
 */
using System.Collections.ObjectModel;
using Helium.App.Dialogs;
using Helium.App.Infrastructure.Bootstrapper;
using Helium.App.Infrastructure.Commands;
using Helium.App.Infrastructure.Events;
using Helium.App.Models.Classes;
using Helium.Business;
using Telerik.Windows.Controls;

namespace Helium.App.ViewModels
{
    public class WebRadioViewModel : ViewModelBase
    {
        #region Fields

        private WebRadioChannel _selected;
        private ObservableCollection<WebRadioChannel> _channels;

        #endregion

        #region Properties

        public RelayCommand AddChannel { get; }
        public RelayCommand EditChannel { get; }
        public RelayCommand RemoveChannel { get; }

        /// <summary>
        /// The setter raises change notification on every assignment, even when the value is
        /// unchanged.
        /// </summary>
        public WebRadioChannel Selected
        {
            get => _selected;
            set
            {
                _selected = value;
                OnPropertyChanged(() => Selected);
            }
        }

        public ObservableCollection<WebRadioChannel> Channels
        {
            get => _channels;
            set
            {
                _channels = value;
                OnPropertyChanged(() => Channels);
            }
        }

        /// <summary>
        /// These are resolved from the service locator each time they are read, not cached.
        /// </summary>
        private static Helium.Abstractions.Interfaces.IImLog Log => ServiceLocator.Instance.Log;
        private static Helium.Core.Utils.IFromGenerator FromGenerator => ServiceLocator.Instance.Resolve<Helium.Core.Utils.IFromGenerator>();
        private static Helium.Abstractions.Interfaces.IConnectionProps ConnectionProps => ServiceLocator.Instance.Resolve<Helium.Abstractions.Interfaces.IConnectionProps>();
        private static Helium.App.Classes.IEventAggregator EventAggregator => ServiceLocator.Instance.EventAggregator;
        #endregion
        #region ctor

        public WebRadioViewModel()
        {
            AddChannel = new RelayCommand(o =>
            {
                (bool dialogResult, WebRadioChannel webRadioChannel) = WebRadioChannelWindow.EditWebRadioChannel(null);
                if (dialogResult)
                {
                    GeneralBusiness.GeneralBusinessFactory(ConnectionProps, Log, FromGenerator).AddNewWebRadioChannel(webRadioChannel);
                    // The created event is published only after the add call has returned.
                    EventAggregator.PublishAsync(new WebRadioChannelCreatedEvent());
                }
            });

            EditChannel = new RelayCommand(o =>
            {
                (bool dialogResult, WebRadioChannel webRadioChannel) = WebRadioChannelWindow.EditWebRadioChannel(_selected);
                if (dialogResult)
                {
                    GeneralBusiness.GeneralBusinessFactory(ConnectionProps, Log, FromGenerator).UpdateWebRadioChannel(webRadioChannel);
                    EventAggregator.PublishAsync(new WebRadioChannelUpdatedEvent());
                }
            }, () => _selected != null);

            RemoveChannel = new RelayCommand(o =>
            {
                // Deletes the selected channel at once, with no confirmation step; the predicate
                // below ensures a selection exists.
                GeneralBusiness.GeneralBusinessFactory(ConnectionProps, Log, FromGenerator).DeleteWebRadioChannel(_selected);
                EventAggregator.PublishAsync(new WebRadioChannelRemovedEvent());
            }, () => _selected != null);
        }

        #endregion
    }
}
