/*
 * Routes TranslationManager's LanguageChanged event to listeners through the WPF weak event
 * pattern, so the source does not keep subscribers such as bound translation objects alive.
 */
using System;
using System.Windows;

namespace Helium.App.Infrastructure.Translation {
    public class LanguageChangedEventManager : WeakEventManager {
        /// <summary>
        /// Creates and registers the manager on first use; later reads return the registered one.
        /// </summary>
        static LanguageChangedEventManager CurrentManager {
            get {
                var managerType = typeof(LanguageChangedEventManager);
                var manager = (LanguageChangedEventManager)GetCurrentManager(managerType);
                if (manager == null) {
                    manager = new LanguageChangedEventManager();
                    SetCurrentManager(managerType, manager);
                }

                return manager;
            }
        }

        public static void AddListener(TranslationManager source, IWeakEventListener listener) {
            CurrentManager.ProtectedAddListener(source, listener);
        }

        public static void RemoveListener(TranslationManager source, IWeakEventListener listener) {
            CurrentManager.ProtectedRemoveListener(source, listener);
        }

        private void OnLanguageChanged(object sender, EventArgs e) {
            DeliverEvent(sender, e);
        }

        /// <summary>
        /// WPF calls this when the first listener for a source is added, and StopListening when the
        /// last one is removed, so each source gets one handler; OnLanguageChanged then passes each
        /// event to the listeners through DeliverEvent.
        /// </summary>
        protected override void StartListening(object source) {
            ((TranslationManager)source).LanguageChanged += OnLanguageChanged;
        }

        protected override void StopListening(object source) {
            ((TranslationManager)source).LanguageChanged -= OnLanguageChanged;
        }
    }
}
