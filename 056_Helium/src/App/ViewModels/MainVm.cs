namespace Helium.App.ViewModels
{
    /// <summary>
    /// Plain class with no change notification, so bindings will not see updates to this flag.
    /// </summary>
    public class MainVm
    {
        public bool ChangingTrack { get; set; }
    }
}
