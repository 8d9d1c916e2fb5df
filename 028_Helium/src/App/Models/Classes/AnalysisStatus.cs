namespace Helium.App.Models.Classes
{
    /// <summary>
    /// Tracks the state of the background audio-analysis sweep.
    /// </summary>
    public enum AnalysisStatus
    {
        /// <summary>
        /// No explicit values, so Pending is zero and is the default. Reordering the members
        /// changes their numbers.
        /// </summary>
        Pending,
        InProgress,
        Completed,
        Failed
    }
}
