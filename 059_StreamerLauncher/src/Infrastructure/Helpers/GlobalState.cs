/*
 * Holds application-wide state: host port, SSL flag, whether the service is running, and
 * port-forwarding confirmation. Changes are reported to bindings through PropertyChanged.
 * AppRegistration registers it as a single instance, so every consumer sees the same object.
 */
using System.ComponentModel;
using System.Runtime.CompilerServices;
using Streamer.Launcher.Annotations;

namespace Streamer.Launcher.Infrastructure.Helpers
{
    public class GlobalState : INotifyPropertyChanged
    {
        private int _hostPost;
        private bool _hostUseSsl;
        private bool _isServiceRunning;
        private bool? _portForwardingConfirmed;

        /// <summary>
        /// Every setter raises PropertyChanged, even when the new value equals the old one.
        /// CallerMemberName supplies the property name.
        /// </summary>
        public int HostPort
        {
            get => _hostPost;
            set
            {
                _hostPost = value;
                OnPropertyChanged();
            }
        }

        public bool HostUseSsl
        {
            get => _hostUseSsl;
            set
            {
                _hostUseSsl = value;
                OnPropertyChanged();
            }
        }

        public bool IsServiceRunning
        {
            get => _isServiceRunning;
            set
            {
                _isServiceRunning = value;
                OnPropertyChanged();
            }
        }

        /// <summary>
        /// Nullable, so it holds three states: true, false or unset.
        /// </summary>
        public bool? PortForwardingConfirmed
        {
            get => _portForwardingConfirmed;
            set
            {
                _portForwardingConfirmed = value;
                OnPropertyChanged();
            }
        }

        public event PropertyChangedEventHandler? PropertyChanged;

        [NotifyPropertyChangedInvocator]
        protected virtual void OnPropertyChanged([CallerMemberName] string? propertyName = null)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
