namespace Helium.App.Helpers.View;

/// <summary>
/// Interface that allows for a view model to run actions that is triggered by the view
/// Example: A usercontrol might get loaded at an unknown time later in the apps
/// lifecycle. That usercontrol can subscribe to a time-consuming ViewModel task
/// and not delay the startup process initially, but still be aware of when it happens.
/// </summary>
public interface IViewModelEventAware
{
    /// <summary>
    /// Called by the view once it has loaded, which may happen late in the app lifecycle.
    /// </summary>
    void OnLoaded();
}
