/*
 * A WPF weak event manager for TranslationManager.LanguageChanged, so subscribers such as
 * TranslationData are held weakly and can still be garbage-collected. WPF calls StartListening
 * when the first listener is added for a source and StopListening when the last is removed.
 * OnLanguageChanged passes each event to DeliverEvent, which calls ReceiveWeakEvent on every live
 * listener.
 */
using System;
using System.Windows;

namespace Helium.App.Infrastructure.Translation
{
    public class LanguageChangedEventManager : WeakEventManager
    {
        public static void AddListener(TranslationManager source, IWeakEventListener listener)
        {
            CurrentManager.ProtectedAddListener(source, listener);
        }

        public static void RemoveListener(TranslationManager source, IWeakEventListener listener)
        {
            CurrentManager.ProtectedRemoveListener(source, listener);
        }

        private void OnLanguageChanged(object sender, EventArgs e)
        {
            DeliverEvent(sender, e);
        }

        /// <summary>
        /// The cast assumes a TranslationManager source, which the typed AddListener and
        /// RemoveListener methods guarantee.
        /// </summary>
        protected override void StartListening(object source)
        {
            ((TranslationManager)source).LanguageChanged += OnLanguageChanged;
        }

        protected override void StopListening(object source)
        {
            ((TranslationManager)source).LanguageChanged -= OnLanguageChanged;
        }

        /// <summary>
        /// The first access creates a manager and registers it with WPF, so later accesses reuse
        /// that same manager.
        /// </summary>
        private static LanguageChangedEventManager CurrentManager
        {
            get
            {
                Type managerType = typeof(LanguageChangedEventManager);

                LanguageChangedEventManager manager
                    = (LanguageChangedEventManager)GetCurrentManager(managerType);

                // at first use, create and register a new manager
                if (manager == null)
                {
                    manager = new LanguageChangedEventManager();
                    SetCurrentManager(managerType, manager);
                }

                return manager;
            }
        }
    }
}
