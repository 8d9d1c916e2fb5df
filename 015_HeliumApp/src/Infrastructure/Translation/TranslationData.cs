/*
 * Per-key binding source that subscribes weakly to TranslationManager.Instance on construction and
 * returns the current translation from Value on every read. On a language change it raises
 * PropertyChanged for Value, so WPF bindings fetch the new text.
 */
using System;
using System.ComponentModel;
using System.Windows;

namespace Helium.App.Infrastructure.Translation {
    public class TranslationData : IWeakEventListener, INotifyPropertyChanged, IDisposable {
        private readonly string _key;

        public TranslationData(string key) {
            _key = key;

            LanguageChangedEventManager.AddListener(TranslationManager.Instance, this);
        }

        ~TranslationData() {
            Dispose(false);
        }

        public void Dispose() {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// Only an explicit Dispose removes the listener; the finalizer path touches no other
        /// object.
        /// </summary>
        protected virtual void Dispose(bool disposing) {
            if(disposing) {
                LanguageChangedEventManager.RemoveListener(TranslationManager.Instance, this);
            }
        }

        public object Value {
            // Not cached: each read asks the manager again, which is what makes the change
            // notification show new text.
            get { return TranslationManager.Instance.Translate(_key); }
        }

        /// <summary>
        /// Returns false for events from any other manager, telling WPF the event was not handled
        /// here.
        /// </summary>
        public bool ReceiveWeakEvent(Type managerType, object sender, EventArgs e) {
            if(managerType == typeof(LanguageChangedEventManager)) {
                OnLanguageChanged(sender, e);
                return true;
            }

            return false;
        }

        private void OnLanguageChanged(object sender, EventArgs e) {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs("Value"));
        }

        public event PropertyChangedEventHandler PropertyChanged;
    }
}
