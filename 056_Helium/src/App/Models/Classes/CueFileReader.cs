/*
 * Reads a cue sheet and fills Tracks with each track's artist, title, start offset and length.
 * ReadCueFile reads the sheet as UTF-8 and calls InternalParseFile, which collects start times,
 * titles and performers from the first FILE block and sets MainFilename, MainTitle and MainArtist.
 * When performers were found and the audio file exists, those lists are paired with the audio
 * file's duration; otherwise ParseWhenNoArtistsAreIdentified rebuilds the tracks from TRACK and
 * INDEX 01 lines. Start times become DateTime values on today's date, so subtracting a track's
 * start from the next one gives its length.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;

namespace Helium.App.Models.Classes;

public class CueItem
{
	public string Artist { get; set; }

	public string Title { get; set; }

	public TimeSpan TrackLength { get; set; }

	/// <summary>
	/// Time of day is the track's start within the audio file; the date part is today's.
	/// </summary>
	public DateTime Offset { get; set; }

	public int CurrentCd { get; set; }

	public int TotalCds { get; set; }
}

public class CueFileReader
{
	public string MainFilename { get; set; }

	public string MainTitle { get; set; }

	public string MainArtist { get; set; }

	/// <summary>
	/// Cleared on each successful read, so it holds only the tracks of the last sheet read.
	/// </summary>
	public List<CueItem> Tracks = [];

	/// <summary>
	/// Parses "mm:ss:ff"; missing or unparsable fields stay 0, and minutes of 60 or more carry into
	/// hours, so "75:30:00" gives 01:15:30 today.
	/// </summary>
	public static DateTime CueLengthToDateTime(string len)
	{
		var minutes = 0;
		var seconds = 0;
		var frames = 0.0;

		var lenValue = len.Split(':').ToList();
		if (lenValue.Count > 0)
		{
			if (int.TryParse(lenValue[0], out var result))
			{
				minutes = result;
			}

			if (lenValue.Count > 1)
			{
				if (int.TryParse(lenValue[1], out result))
				{
					seconds = result;
				}

				if (lenValue.Count > 2 && double.TryParse(lenValue[2], out var dResult))
				{
					frames = dResult;
				}
			}
		}

		var date = DateTime.Now;

		var hours = minutes / 60;
		var newMinutes = minutes - (hours * 60);
		var newSeconds = seconds;
		// The third field counts cue frames, 75 to the second, so "04:10:50" gives 666 ms; the
		// result must stay below 1000 or the DateTime constructor throws.
		var newMilliseconds = frames * 1000 / 75;

		return new DateTime(date.Year, date.Month, date.Day, hours, newMinutes, newSeconds, (int)newMilliseconds);
	}

	/// <summary>
	/// Whole seconds are turned into a "mm:ss:00" string with total minutes, e.g. 4000 gives hours
	/// 1, minutes 6, seconds 40, then "66:40:00", which CueLengthToDateTime splits back into
	/// 01:06:40.
	/// </summary>
	public static DateTime ConvertDurationToCueTime(long duration)
	{
		var totalSeconds = duration;
		var hours = totalSeconds / 3600;
		var seconds = totalSeconds - (hours * 3600);
		var minutes = seconds / 60;

		seconds -= minutes * 60;
		minutes += hours * 60;

		var newStringCueTime = $"{minutes:00}:{seconds:00}:00";

		return CueLengthToDateTime(newStringCueTime);
	}

	/// <summary>
	/// The fraction becomes milliseconds, so 245.5 gives 00:04:05.500 on today's date.
	/// </summary>
	public static DateTime ConvertDurationToCueTime(double duration)
	{
		var totalSeconds = (int)duration;
		var hours = totalSeconds / 3600;
		var seconds = totalSeconds - (hours * 3600);
		var minutes = seconds / 60;
		seconds -= minutes * 60;

		var milliseconds = (duration - Math.Floor(duration)) * 1000;

		var date = DateTime.Now;

		return new DateTime(date.Year, date.Month, date.Day, hours, minutes, seconds, (int)milliseconds);
	}

	/// <summary>
	/// An empty name or a failed read returns before Tracks is cleared, leaving the previous result
	/// in place.
	/// </summary>
	public void ReadCueFile(string filename, string sourceFile)
	{
		if (string.IsNullOrEmpty(filename))
		{
			return;
		}

		string[] content;
		try
		{
			content = File.ReadAllLines(filename, Encoding.UTF8);
		}
		catch
		{
			return;
		}

		Tracks.Clear();
		var contentList = new List<string>(content);
		var (lenList, titleList, artistList) = InternalParseFile(contentList, filename);

		var parseProperly = false;
		// MainFilename comes from the sheet's first FILE line, resolved against the sheet's
		// folder, and is used only when no source file is passed.
		var theSourceFile = sourceFile;
		if (string.IsNullOrEmpty(theSourceFile) && File.Exists(MainFilename))
		{
			theSourceFile = MainFilename;
		}

		if (!File.Exists(theSourceFile))
		{
			parseProperly = true;
		}

		// Both a per-track performer and a readable audio file are needed for this path; anything
		// else goes to the fallback.
		if (!parseProperly && artistList.Count > 0)
		{
			ZalreLia.IMAudioFile file = new(HeliumGlobal.Instance.Id3V2TagModes, HeliumGlobal.Instance, HeliumGlobal.Instance); // gets the duration of the audio file in seconds
			file.LoadFile(theSourceFile, false);

			var duration = file.GetAudioProperties.Duration;

			for (var i = 0; i < artistList.Count; i++)
			{
				CueItem trackInfo = new() { Artist = artistList[i], Title = titleList[i] };
				// Tracks past the last recorded start time keep a zero offset and length.
				if (i < lenList.Count)
				{
					var startTime = CueLengthToDateTime(lenList[i]);
					trackInfo.Offset = startTime;

					// Each track ends where the next starts, and the last at the audio duration,
					// e.g. starts "03:20:00" and "07:05:00" give a length of 3:45.
					var endTime = (i < lenList.Count - 1 ? CueLengthToDateTime(lenList[i + 1]) : ConvertDurationToCueTime(duration));
					var stopTime = endTime - startTime;

					trackInfo.TrackLength = stopTime;
				}

				Tracks.Add(trackInfo);
			}

			return;
		}

		ParseWhenNoArtistsAreIdentified(lenList, artistList, contentList, theSourceFile);
	}

	/// <summary>
	/// Used when no per-track PERFORMER was found or the audio file is missing. Tracks are built
	/// from the TRACK lines and their start times from the INDEX 01 lines; without the audio file
	/// the last track's length is left at zero.
	/// </summary>
	private void ParseWhenNoArtistsAreIdentified(List<string> lengthList, List<string> artistList, List<string> content, string sourceFile)
	{
		// Repeats the caller's condition; the audio duration is read only when the file exists,
		// and stays 0 otherwise.
		if (artistList.Count == 0 || !File.Exists(sourceFile))
		{
			long duration = 0;
			if (File.Exists(sourceFile))
			{
				ZalreLia.IMAudioFile file = new(HeliumGlobal.Instance.Id3V2TagModes, HeliumGlobal.Instance, HeliumGlobal.Instance); // gets the duration of the audio file in seconds
				file.LoadFile(sourceFile, false);
				duration = file.GetAudioProperties.Duration;
			}

			// Start times from InternalParseFile are dropped and collected again from INDEX 01
			// lines only.
			lengthList.Clear();
			var foundFirstFileTag = false;
			CueItem newTrack = null;
			foreach (var line in content)
			{
				var cleanLine = line.Trim();

				// The command is the text before the first space; a line with no space gets an
				// empty command and matches nothing.
				var lineCmd = string.Empty;
				if (cleanLine.IndexOf(' ') > 0)
				{
					lineCmd = cleanLine[..cleanLine.IndexOf(' ')];
				}

				if (lineCmd.Equals("rem", StringComparison.InvariantCultureIgnoreCase))
				{
					continue;
				}

				// TITLE lines before the first FILE line set MainTitle; after it they go to the
				// current track.
				if (lineCmd.Equals("file", StringComparison.InvariantCultureIgnoreCase) & !foundFirstFileTag)
				{
					foundFirstFileTag = true;
				}
				else if (lineCmd.Equals("track", StringComparison.InvariantCultureIgnoreCase))
				{
					// A track is added when the next TRACK line opens, and the last one after the
					// loop.
					if (newTrack != null)
					{
						Tracks.Add(newTrack);
					}

					newTrack = new CueItem();
				}
				else if (lineCmd.Equals("title", StringComparison.InvariantCultureIgnoreCase))
				{
					// Takes the text between the first and last double quotes; a TITLE without
					// quotes takes the rest of the line.
					var quote = cleanLine.IndexOf('"');
					var currentLine = quote != -1 ? cleanLine[(quote + 1)..] : cleanLine[5..].Trim();
					if (quote != -1)
					{
						currentLine = currentLine[..currentLine.LastIndexOf('"')];
					}
					if (!foundFirstFileTag)
					{
						MainTitle = currentLine;
					}
					else if (newTrack != null)
					{
						newTrack.Title = currentLine;
					}
				}
				else if (lineCmd.Equals("index", StringComparison.InvariantCultureIgnoreCase))
				{
					// The second word is the index number; only index 01 marks a track start, and
					// the time is taken from the last space on, keeping that space.
					var currentLine = cleanLine[cleanLine.IndexOf(' ')..].Trim();
					currentLine = currentLine[..currentLine.IndexOf(' ')];
					if (currentLine == "01")
					{
						lengthList.Add(cleanLine[cleanLine.LastIndexOf(' ')..]);
					}
				}
			}

			if (newTrack != null)
			{
				Tracks.Add(newTrack);
			}

			for (var i = 0; i < lengthList.Count; i++)
			{
				var startTime = CueLengthToDateTime(lengthList[i]);
				// Start times are matched to Tracks by position, so the n-th INDEX 01 belongs to
				// the n-th TRACK.
				Tracks[i].Offset = startTime;

				var endTime = (i < lengthList.Count - 1 ? CueLengthToDateTime(lengthList[i + 1]) : duration > 0 ? ConvertDurationToCueTime(duration) : startTime);
				var stopTime = endTime - startTime;
				Tracks[i].TrackLength = stopTime;
			}
		}
	}

	/// <summary>
	/// Returns start times, titles and performers of the first FILE block in sheet order; TITLE and
	/// PERFORMER lines before that block set MainTitle and MainArtist.
	/// </summary>
	private (List<string> lengthList, List<string> titleList, List<string> artistList) InternalParseFile(List<string> content, string cueFile)
	{
		var isFileBlock = false;
		var lastInfo = string.Empty;
		var lineNum = 0;

		List<string> titleList = [];
		List<string> lengthList = [];
		List<string> artistList = [];

		for (var i = 0; i < content.Count; i++)
		{
			var line = content[i].Trim();
			// A second FILE line ends the scan.
			if (line.StartsWith("FILE \"", StringComparison.InvariantCultureIgnoreCase) & isFileBlock)
			{
				break; // only want one file
			}

			if (line.StartsWith("FILE \"", StringComparison.InvariantCultureIgnoreCase) ||
				line.StartsWith("TRACK ", StringComparison.InvariantCultureIgnoreCase))
			{
				var currentLine = line.Trim();
				var x = currentLine.IndexOf('"', StringComparison.InvariantCultureIgnoreCase);
				// Only a line with a quote enters the FILE block and sets MainFilename, which is
				// kept when already set.
				if (x != -1)
				{
					// just the filename in the FILE section
					currentLine = currentLine[(x + 1)..];
					x = currentLine.IndexOf('"', StringComparison.InvariantCultureIgnoreCase);
					currentLine = currentLine[..x];
					currentLine = currentLine.Replace("\"", string.Empty);
					if (string.IsNullOrEmpty(MainFilename))
					{
						MainFilename = Path.Combine(Path.GetDirectoryName(cueFile) ?? string.Empty, currentLine);
					}

					lastInfo = "FILE";
					isFileBlock = true;
				}
			}

			if (line.StartsWith("INDEX ", StringComparison.InvariantCultureIgnoreCase) & isFileBlock)
			{
				var currentLine = line.Trim();
				// cut off the 'index 00 from the line
				currentLine = currentLine[(currentLine.IndexOf(' ') + 1)..];
				// get the length
				currentLine = currentLine[currentLine.IndexOf(' ')..];
				// Only the first INDEX in a run of INDEX lines is recorded, so when INDEX 00
				// precedes INDEX 01 the 00 time is kept.
				if (!lastInfo.StartsWith("INDEX ", StringComparison.InvariantCultureIgnoreCase))
				{
					lengthList.Add(currentLine);
				}

				lastInfo = line[..8];
			}
			else if (line.StartsWith("TITLE", StringComparison.InvariantCultureIgnoreCase)) // only TITLE, since some cue sheets have 'TITLE2' that is the unpadded title)
			{
				var currentLine = line.Trim();
				var quote = currentLine.IndexOf('"', StringComparison.InvariantCultureIgnoreCase);
				// Keeps the text from the first quote and strips every quote; without quotes, the
				// text after "TITLE".
				currentLine = quote != -1 ? currentLine[quote..] : currentLine[5..].Trim();
				currentLine = currentLine.Replace("\"", string.Empty);
				if (isFileBlock)
				{
					titleList.Add(currentLine);
				}
				else
				{
					MainTitle = currentLine;
				}

				lastInfo = "TITLE";
			}
			else if (line.StartsWith("PERFORMER", StringComparison.InvariantCultureIgnoreCase))
			{
				var currentLine = line.Trim();
				var quote = currentLine.IndexOf('"', StringComparison.InvariantCultureIgnoreCase);
				// Same handling as TITLE, skipping the nine letters of "PERFORMER" when there are
				// no quotes.
				currentLine = quote != -1 ? currentLine[quote..] : currentLine[9..].Trim();
				currentLine = currentLine.Replace("\"", string.Empty);
				if (isFileBlock)
				{
					artistList.Add(currentLine);
				}
				else
				{
					MainArtist = currentLine;
				}

				lastInfo = "PERFORMER";
			}

			lineNum++;
		}

		return (lengthList, titleList, artistList);
	}

	public CueFileReader()
	{
	}
}
