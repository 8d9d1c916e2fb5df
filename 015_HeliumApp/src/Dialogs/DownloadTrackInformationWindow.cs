namespace Helium.App.Dialogs;

/// <summary>
/// The track-information download of the tag editor (TagEditor, TeDownloadUserControl): its
/// callers queue one <see cref="ProcessItem"/> per search result and download the details of
/// each afterwards.
/// </summary>
public class DownloadTrackInformationWindow
{
    /// <summary>
    /// One search result waiting for its detail download: Id is the result's index in the
    /// result list, Url the plug-in's result id, PluginIndex the plug-in that found it.
    /// </summary>
    public class ProcessItem
    {
        public int Id { get; set; }

        public string Url { get; set; }

        public int PluginIndex { get; set; }
    }
}
