/*
 * Kinds of audio visualization: three waveform layouts and one spectrogram.
 */
namespace Helium.Models
{
	public enum VisualizationType
	{
		WaveFormMix,
		WaveFormMono,
		WaveFormTwoChannels,
		Spectrogram,
	}
}
