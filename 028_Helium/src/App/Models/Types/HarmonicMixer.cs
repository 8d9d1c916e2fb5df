using System;
using System.Collections.Generic;
using System.Linq;

namespace Helium.App.Models.Types
{
    /// <summary>
    /// Orders tracks so that each key mixes into the next (Camelot wheel notation, e.g. "8A"):
    /// the same key, one step around the wheel, or the relative major/minor. When no remaining
    /// track mixes, the next one is taken anyway and GotGaps/FailingKey say where that happened.
    /// Ramping prefers the step up the wheel (rising energy) over the others.
    /// </summary>
    public class HarmonicMixer
    {
        public bool GotGaps { get; private set; }
        public string FailingKey { get; private set; }

        public List<HeliumTrack> GetSuggestedList(List<HeliumTrack> tracks, string startKey)
            => Order(tracks, startKey, new[] { 0, -1, 1, 12 });

        public List<HeliumTrack> GetSuggestedListRamping(List<HeliumTrack> tracks, string startKey)
            => Order(tracks, startKey, new[] { 1, 0, 12, -1 });

        /// <summary>
        /// steps: wheel moves tried in order; 12 stands for the relative key (same number, other letter).
        /// </summary>
        private List<HeliumTrack> Order(List<HeliumTrack> tracks, string startKey, int[] steps)
        {
            GotGaps = false;
            FailingKey = null;
            var remaining = new List<HeliumTrack>(tracks);
            var result = new List<HeliumTrack>();
            var current = string.IsNullOrEmpty(startKey) ? remaining.FirstOrDefault()?.InitialKey : startKey;

            while (remaining.Count > 0)
            {
                HeliumTrack next = null;
                if (TryParse(current, out var number, out var letter))
                {
                    foreach (var step in steps)
                    {
                        var key = step == 12 ? Key(number, letter == 'A' ? 'B' : 'A') : Key(number + step, letter);
                        next = remaining.FirstOrDefault(t => string.Equals(t.InitialKey?.Trim(), key, StringComparison.OrdinalIgnoreCase));
                        if (next != null) break;
                    }
                }

                if (next == null)
                {
                    if (result.Count > 0 && !GotGaps)
                    {
                        GotGaps = true;
                        FailingKey = current;
                    }

                    next = remaining[0];
                }

                remaining.Remove(next);
                result.Add(next);
                current = next.InitialKey;
            }

            return result;
        }

        private static string Key(int number, char letter) => $"{(number + 11) % 12 + 1}{letter}";

        private static bool TryParse(string key, out int number, out char letter)
        {
            number = 0;
            letter = ' ';
            key = key?.Trim().ToUpperInvariant();
            if (string.IsNullOrEmpty(key) || key.Length < 2) return false;
            letter = key[key.Length - 1];
            return (letter == 'A' || letter == 'B') && int.TryParse(key.Substring(0, key.Length - 1), out number) && number >= 1 && number <= 12;
        }
    }

    /// <summary>
    /// A harmonic mix was asked for while some tracks of the playlist have no key.
    /// </summary>
    public class HarmonicMixerKeysMissingException : Exception
    {
        public HarmonicMixerKeysMissingException() : base("Some tracks have no key; analyse them first.")
        {
        }
    }
}
