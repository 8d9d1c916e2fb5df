/*
 * Acts as the binding source for one translation key. The constructor registers the object as a
 * weak listener on TranslationManager.Instance; each LanguageChanged then raises PropertyChanged
 * for Value. Value is not cached, so every read calls Translate again and picks up the current
 * language.
 */
using System;
using System.ComponentModel;
using System.Windows;

namespace Helium.App.Infrastructure.Translation
{
    public class TranslationData : IWeakEventListener, INotifyPropertyChanged, IDisposable
    {
        private readonly string _key;

        public TranslationData(string key)
        {
            _key = key;
            LanguageChangedEventManager.AddListener(TranslationManager.Instance, this);
        }

        /// <summary>
        /// The finalizer passes false, so it never touches the event manager; unregistering happens
        /// only through an explicit Dispose.
        /// </summary>
        ~TranslationData()
        {
            Dispose(false);
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        protected virtual void Dispose(bool disposing)
        {
            if (disposing)
            {
                LanguageChangedEventManager.RemoveListener(TranslationManager.Instance, this);
            }
        }

        public object Value => TranslationManager.Instance.Translate(_key);

        /// <summary>
        /// Returns false for events from other managers, telling WPF this listener did not handle
        /// them.
        /// </summary>
        public bool ReceiveWeakEvent(Type managerType, object sender, EventArgs e)
        {
            if (managerType == typeof(LanguageChangedEventManager))
            {
                OnLanguageChanged(sender, e);
                return true;
            }
            return false;
        }

        private void OnLanguageChanged(object sender, EventArgs e)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(Value)));
        }

        public event PropertyChangedEventHandler PropertyChanged;
    }
}
