using System.Numerics;
using System.Windows;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using Helium.App.Infrastructure.Bootstrapper;
using Helium.App.Models;
using Helium.Audio.Analysis;
using Helium.Core.Utils;
using Helium.Dal.Core;
using Newtonsoft.Json;
using OpenTK.Mathematics;
using Un4seen.Bass;

namespace Helium.App.Classes.BassHelpers;

/// <summary>
/// Precomputes a fixed-resolution waveform (per-channel min/max and a hue per point) off the UI
/// thread and paints any pixel range of it into a bitmap.
/// </summary>
public static class WaveformRenderer
{
	private const double SATURATION = 0.8;
	private const double VALUE = 1.0;

	private const int FADE_HEIGHT = 8;
	private const int DEFAULT_DATA_RESOLUTION = 4000; // Raw data resolution - independent of pixel width

	private static readonly double[] _fadeAlpha;

	public static bool IsInitiated { get; private set; }

	static WaveformRenderer()
	{
		// Precompute alpha values for the fade range
		_fadeAlpha = new double[FADE_HEIGHT];
		for (var i = 0; i < FADE_HEIGHT; i++)
		{
			// Alpha ramps linearly from 1/8 at the edge row to 8/8 at the eighth row in, e.g.
			// index 0 gives 0.125.
			_fadeAlpha[i] = (i + 1) / (double)FADE_HEIGHT;
		}
	}

	/// <summary>
	/// Returns null when BASS cannot open the file; cancellation surfaces as
	/// OperationCanceledException from the awaited task, and the stream is freed either way.
	/// </summary>
	public static async Task<WaveformData?> PrecomputeAsync(string filePath,
		int pixelWidth, int pixelHeight, int fftSize,
		double startSecs, double lengthSecs,
		Action<WaveformData, int>? onReadySegment = null,
		Action<WaveformData, int, int>? onReadyRange = null,
		CancellationToken ct = default)
	{
		var dataResolution = DEFAULT_DATA_RESOLUTION;
		const int INITIAL_SEGMENTS = 10;

		// A decode-only float stream lets the code seek and pull samples freely without it ever
		// reaching an output device.
		var ch = Bass.BASS_StreamCreateFile(filePath, 0, 0, BASSFlag.BASS_STREAM_DECODE | BASSFlag.BASS_SAMPLE_FLOAT);
		if (ch == 0)
		{
			ServiceLocator.Instance.Log.Warning($"BASS could not open file {filePath}, error {Bass.BASS_ErrorGetCode()}");
			return null;
		}
		try
		{
			// --- bounds ------------------------------------------------------
			var totalBytes = Bass.BASS_ChannelGetLength(ch);
			double totalSecs = Bass.BASS_ChannelBytes2Seconds(ch, totalBytes);

			// A start past the end clamps to the end, giving a zero-length segment whose points
			// all read the same position.
			startSecs = Math.Clamp(startSecs, 0, totalSecs);            // clamp start
			if (lengthSecs <= 0 || lengthSecs > totalSecs - startSecs)  // 0 = "to the end"
				lengthSecs = totalSecs - startSecs;

			var startBytes = Bass.BASS_ChannelSeconds2Bytes(ch, startSecs);
			var endBytes = Bass.BASS_ChannelSeconds2Bytes(ch, startSecs + lengthSecs);
			var segmentBytes = Math.Max(0, endBytes - startBytes);

			// Calculate bytes per point based on segment length and desired data resolution
			var segmentSamples = segmentBytes / 4L; // Assuming 32-bit float samples
			// Samples per point counts interleaved floats across all channels, so stereo gives
			// each channel half of spp; e.g. 8,000,000 floats / 4000 points = 2000 floats per
			// read.
			var spp = Math.Max(1, (int)(segmentSamples / dataResolution));
			var info = new BASS_CHANNELINFO();
			Bass.BASS_ChannelGetInfo(ch, info);
			var channels = info.chans;

			var data = new WaveformData
			{
				Channels = channels,
				DataPoints = dataResolution,           // <-- Use fixed resolution
				TotalDurationSeconds = lengthSecs,
				Extrema = new (float Min, float Max)[channels][],
				Hues = new double[dataResolution]
			};
			for (var ch2 = 0; ch2 < channels; ch2++)
				data.Extrema[ch2] = new (float, float)[dataResolution];

			var buf = new float[spp];
			var fft = new float[fftSize];
			var halfBins = fftSize / 2;
			var fftEnum = NewWaveformHelpers.FftEnum(fftSize);
			// The final segment absorbs any remainder of the integer division, because endPoint
			// for the last segment is forced to dataResolution.
			var segmentWidth = dataResolution / INITIAL_SEGMENTS; // 400 points per segment
			var nextSegmentToReport = 1;

			await Task.Run(() =>
			{
				for (var x = 0; x < dataResolution; ++x)
				{
					// Checked once per point so cancellation reacts within one seek-and-read
					// rather than after the whole file.
					ct.ThrowIfCancellationRequested();                 // ⬅ cancel

					// Calculate position based on data resolution rather than pixel width
					var pos = startBytes + (long)(x * ((double)segmentBytes / dataResolution));
					Bass.BASS_ChannelSetPosition(ch, pos);

					// --- wave extrema ------------------------------------------------
					var bytesRead = Bass.BASS_ChannelGetData(ch, buf, spp * 4);
					// A failed read returns -1, which becomes zero floats and leaves the point at
					// the sentinel min 1, max -1.
					var floatsRead = bytesRead > 0 ? bytesRead / 4 : 0;
					for (var c = 0; c < channels; ++c)
					{
						var min = 1f;
						var max = -1f;
						// Floats are interleaved by channel, so channel c sits at every
						// channels-th index starting from c.
						for (var i = c; i < floatsRead; i += channels)
						{
							var v = buf[i];
							if (v < min) min = v;
							if (v > max) max = v;
						}
						data.Extrema[c][x] = (min, max);
					}

					// --- FFT centroid → hue ------------------------------------------
					Bass.BASS_ChannelSetPosition(ch, pos);
					Bass.BASS_ChannelGetData(ch, fft, fftEnum);

					var mag = 0.0; var weighted = 0.0;
					for (var i = 0; i < halfBins; ++i)
					{
						var m = fft[i];
						mag += m;
						weighted += m * i;
					}

					var centroid = mag > 0 ? weighted / mag : 0;
					// The square root spreads low centroids, which dominate music, over more of
					// the hue wheel; e.g. a centroid a quarter of the way up maps to t = 0.5, hue
					// 180 before the offset.
					var t = Math.Sqrt(centroid / (halfBins - 1));   // 0-1
					var hue = t * 360.0;
					hue += HeliumGlobal.Instance.WaveformHue;
					// The user hue offset is added after scaling, so the modulo keeps the result
					// within 0 to 360 for non-negative offsets.
					hue %= 360.0;

					data.Hues[x] = hue;


					// Phased rendering: report when we hit segment boundaries
					while (nextSegmentToReport <= INITIAL_SEGMENTS)
					{
						int seg = nextSegmentToReport;
						int startPoint = (seg - 1) * segmentWidth;           // 0-based
						int endPoint = seg == INITIAL_SEGMENTS ? dataResolution : seg * segmentWidth;

						// Callbacks for a segment fire on its last point; the while loop lets one
						// point close several segments only if segmentWidth is zero.
						if (x < endPoint - 1)  // Not done with this segment yet
							break;

						// Segment complete! Report it
						try
						{
							// Callback exceptions are swallowed so a faulty UI handler cannot
							// abort the background scan.
							onReadySegment?.Invoke(data, seg);
						}
						catch
						{
						}

						// Also report the x range for range-based rendering
						int startPixel = (int)((double)startPoint * pixelWidth / dataResolution);
						int endPixel = (int)((double)endPoint * pixelWidth / dataResolution);
						int widthPixels = endPixel - startPixel;

						try
						{
							onReadyRange?.Invoke(data, startPixel, widthPixels);
						}
						catch
						{
						}

						nextSegmentToReport++;
					}
				}
			}, ct);

			return data;
		}
		finally
		{
			Bass.BASS_StreamFree(ch);
			// Set even when opening succeeded but the scan failed or was cancelled, since it sits
			// in the finally block.
			IsInitiated = true;
		}
	}


	/// <summary>
	/// Writes pixels straight into the back buffer for columns startX to startX+count-1;
	/// out-of-range starts return without drawing and an overlong count is trimmed to the width.
	/// </summary>
	public static unsafe void DrawSegmentColumns(
		WriteableBitmap target,
		WaveformData data,
		int startX,                       // first pixel column to draw
		int count,                        // how many pixel columns
		double positionRatio,
		double songLengthSeconds,
		NewWaveFormColors colorMode,
		double? hoverRatio = null,
		bool separateChannels = false,  // v13.5: Enable separate channel rendering
		bool isRendering = false)       // whether we're actually rendering currently
	{
		if (target is null || data is null) return;

		var W = target.PixelWidth;
		// The bottom 20 rows are never drawn or marked dirty here.
		var H = target.PixelHeight - 20;   // keep the trimmed height
		if (startX < 0 || count <= 0 || startX >= W) return;
		if (startX + count > W) count = W - startX;

		var posPx = (int)(Math.Clamp(positionRatio, 0, 1) * (W - 1));
		int? hoverPx = hoverRatio.HasValue ? (int)(Math.Clamp(hoverRatio.Value, 0, 1) * (W - 1)) : null;

		// Determine how many channels to render and calculate lane height
		int channelsToRender = separateChannels && data.Channels > 1 ? data.Channels : 1;
		// With separate channels, each lane gets an equal share of the trimmed height; any
		// remainder rows stay untouched.
		int laneHeight = H / channelsToRender;

		target.Lock();
		var pBase = (byte*)target.BackBuffer;
		var stride = target.BackBufferStride;

		// Render each channel in its own lane
		for (var channel = 0; channel < channelsToRender; channel++)
		{
			var laneTop = channel * laneHeight;
			
			for (var screenX = startX; screenX < startX + count; ++screenX)
			{
				// Maps the first column to point 0 and the last column to the final point so both
				// ends of the data are shown.
				var dataPosition = (double)(screenX * (data.DataPoints - 1)) / (W - 1);
				var indexFloor = (int)Math.Floor(dataPosition);
				var indexCeil = Math.Min(indexFloor + 1, data.DataPoints - 1);
				var fraction = dataPosition - indexFloor;

				// --- AMPLITUDE --------------------------------------------------
				// Use channel-specific extrema if separating, otherwise use master (channel 0)
				var (minAmpFloor, maxAmpFloor) = data.Extrema[channel][indexFloor];
				var (minAmpCeil, maxAmpCeil) = data.Extrema[channel][indexCeil];
				var minAmp = (float)((1 - fraction) * minAmpFloor + fraction * minAmpCeil);
				var maxAmp = (float)((1 - fraction) * maxAmpFloor + fraction * maxAmpCeil);

				// --- HUE --------------------------------------------------------
				// Interpolate hue (shared across channels)
				var hFloor = data.Hues[indexFloor];
				var hCeil = data.Hues[indexCeil];
				// Linear hue blending does not wrap, so neighbours near 0 and 360 blend through
				// the middle of the wheel.
				var hueInterpolated = (1 - fraction) * hFloor + fraction * hCeil;

				

				// Calculate waveform bounds relative to this channel's lane
				var yTop = Math.Clamp((int)((1f - (maxAmp + 1f) / 2f) * laneHeight), 0, laneHeight - 1);
				var yBot = Math.Clamp((int)((1f - (minAmp + 1f) / 2f) * laneHeight), 0, laneHeight - 1);
				
				// Ensure at least 2-pixel height for visibility (like original)
				if (yBot - yTop < 2) yBot = Math.Min(laneHeight - 1, yTop + 2);

				// Calculate color for this pixel
				var rgbColorBase = NewWaveformHelpers.HsvToRgb(hueInterpolated, SATURATION, VALUE);
				var rgbColor = NewWaveformHelpers.UpdateBaseColor(colorMode, rgbColorBase);
				
				if (isRendering)
				{
					// While a render is in progress columns are painted in a flat dark grey as a
					// placeholder.
					rgbColor = Color.FromArgb(255, 32,32,32);
				}
				// Calculate opacity for this pixel
				var colorOpacity = (hoverPx.HasValue && 
				                   ((screenX <= hoverPx.Value && screenX > posPx) || 
				                    (screenX >= hoverPx.Value && screenX < posPx)))
					? (byte)255
					: screenX <= posPx ? (byte)255 : (byte)255;

				for (var screenY = yTop; screenY <= yBot; ++screenY)
				{
					// Calculate fade based on distance from waveform edges (within this channel's lane)
					var distanceFromTop = screenY - yTop;
					var distanceFromBottom = yBot - screenY;
					// Rows within eight of the top edge fade by distance from the top first; the
					// bottom fade applies only past that band.
					var fadeIndex = distanceFromTop < FADE_HEIGHT
						? distanceFromTop
						: distanceFromBottom < FADE_HEIGHT ? distanceFromBottom : -1;
					
					// Calculate alpha falloff using precomputed values
					double alphaFactor = fadeIndex >= 0 ? _fadeAlpha[fadeIndex] : 1.0;
					
					// Apply opacity and fade together
					var finalAlpha = (byte)(colorOpacity * alphaFactor);
					
					// Pack ARGB pixel value
					uint rgb;
					if (colorMode != NewWaveFormColors.Bright)
					{
						// Brightness depends on the row's position in the whole trimmed height,
						// not within the lane.
						var brightness = NewWaveformHelpers.GetGlobalBrightness((double)screenY / (H - 1));
                        var rr = (byte)Math.Min(255, rgbColor.R * brightness);
                        var gg = (byte)Math.Min(255, rgbColor.G * brightness);
                        var bb = (byte)Math.Min(255, rgbColor.B * brightness);
						rgb = (uint)((finalAlpha << 24) | (rr << 16) | (gg << 8) | bb);
					}
					else
					{
						rgb = (uint)((finalAlpha << 24) | (rgbColor.R << 16) | (rgbColor.G << 8) | rgbColor.B);
					}

					// Write directly to the correct lane position
					*(int*)(pBase + (laneTop + screenY) * stride + screenX * 4) = (int)rgb;
				}
			}
		}

		target.AddDirtyRect(new Int32Rect(startX, 0, count, H));
		target.Unlock();
	}


}
