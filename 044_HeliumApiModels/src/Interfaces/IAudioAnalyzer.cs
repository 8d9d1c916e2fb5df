/*
 * Analyzes an audio file by name; an overload states whether temperature and key are needed.
 */
using Helium.Audio.Analysis;

namespace Helium.Api.Models.Interfaces;

public interface IAudioAnalyzer
{
	AudioAnalysisResult Analyze(string filename);
	AudioAnalysisResult Analyze(string filename, bool needsTemperature, bool needsKey);
}
