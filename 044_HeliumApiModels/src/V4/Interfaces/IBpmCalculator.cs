namespace Helium.Api.Models.V4.Interfaces;

/// <summary>
/// Check the result with double.IsNaN, since NaN never equals itself.
/// </summary>
public interface IBpmCalculator
{
    /// <summary>
    /// Analyses the audio file at <paramref name="filename"/> and returns its BPM, or NaN if the file
    /// can't be decoded or BPM can't be inferred.
    /// </summary>
    double Calculate(string filename);
}
