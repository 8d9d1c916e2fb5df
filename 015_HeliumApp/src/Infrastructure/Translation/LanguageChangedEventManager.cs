/*
 * Lets listeners subscribe to TranslationManager.LanguageChanged through the WPF weak event
 * pattern, so a source does not keep its listeners alive. AddListener and RemoveListener route
 * through one shared manager, which hooks the source event when listening starts and forwards each
 * raise to the registered listeners.
 */
using System.Windows;

namespace Helium.App.Infrastructure.Translation;

public class LanguageChangedEventManager : WeakEventManager
{
    /// <summary>
    /// Created on first access, registered with WeakEventManager, then reused.
    /// </summary>
    private static LanguageChangedEventManager CurrentManager
    {
        get
        {
            var manager_type = typeof(LanguageChangedEventManager);
            var manager = (LanguageChangedEventManager)GetCurrentManager(manager_type);
            if (manager != null) 
                return manager;
            
            manager = new LanguageChangedEventManager();
            SetCurrentManager(manager_type, manager);
            return manager;
        }
    }

    public static void AddListener(TranslationManager source, IWeakEventListener listener)
        => CurrentManager.ProtectedAddListener(source, listener);

    public static void RemoveListener(TranslationManager source, IWeakEventListener listener)
        => CurrentManager.ProtectedRemoveListener(source, listener);

    void OnLanguageChanged(object? sender, EventArgs e)
    {
        DeliverEvent(sender, e);
    }

    protected override void StartListening(object source)
    {
        ((TranslationManager)source).LanguageChanged += OnLanguageChanged;
    }

    protected override void StopListening(object source)
    {
        ((TranslationManager)source).LanguageChanged -= OnLanguageChanged;
    }
}
