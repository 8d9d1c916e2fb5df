/*
 * Keeps two mood lists: current moods parsed from a semicolon-separated string, and active moods
 * read from the moods file at construction or after saving. When that file is missing or
 * unreadable, a built-in default list is used instead. MoodsNotInList returns the current moods
 * that are absent from the active list.
 */
using Helium.App.Models.Helpers;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace Helium.App.Classes
{
	public class MoodService : IMoodService
	{
		public MoodService()
		{
			LoadMoods();
		}

		public void SetCurrentMood(string mood)
		{
			if (string.IsNullOrEmpty(mood))
			{
				mood = string.Empty;
			}

			// Example: "Sad; ;Epic" yields Sad and Epic; blank pieces are dropped, and the
			// previous moods are replaced.
			var splittedMoods = mood.Split(';');
			Moods.Clear();
			foreach (var item in splittedMoods)
			{
				if (!string.IsNullOrEmpty(item.Trim()))
				{
					Moods.Add(item.Trim());
				}
			}
		}

		private List<string> ActiveMoods { get; set; } = new();

		private List<string> Moods { get; } = new();

		private void LoadMoods()
		{
			// Each line of the file becomes one active mood.
			if (!File.Exists(TalrofenHelpers.MoodsFile))
			{
				SetActiveDefaultMoods();
				return;
			}

			try
			{
				ActiveMoods = File.ReadAllLines(TalrofenHelpers.MoodsFile).ToList();
			}
			catch
			{
				SetActiveDefaultMoods();
			}
		}

		private void SetActiveDefaultMoods()
		{
			ActiveMoods =
			[
				"Aggressive",
				"Energetic",
				"Epic",
				"Party",
				"Sad",
				"Heavy",
				"Melancholy",
			];
		}

		public IEnumerable<string> GetMoods => Moods;

		public void SetActiveMoods(List<string> moods)
		{
			ActiveMoods = moods.ToList();
		}

		public IEnumerable<string> GetActiveMoods => ActiveMoods;

		public IEnumerable<string> MoodsNotInList
		{
			get
			{
				var moodsNotInList = new List<string>();

				foreach (var item in Moods)
				{
					// Matching ignores case under the current culture, so "sad" matches "Sad".
					if (!ActiveMoods.Contains(item, StringComparer.CurrentCultureIgnoreCase))
					{
						moodsNotInList.Add(item);
					}
				}

				return moodsNotInList;
			}
		}

		public void SaveMoods(string moods)
		{
			File.WriteAllText(TalrofenHelpers.MoodsFile, moods);
			// Reloading makes the saved text, read back line by line, the new active moods.
			LoadMoods();
		}
	}
}
