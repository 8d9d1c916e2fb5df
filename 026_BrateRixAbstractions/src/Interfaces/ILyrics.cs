/*
 * Lyrics hits arrive through updateAction as PluginLyricsResult items; the task itself returns no
 * value.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using BrateRix.Abstractions.Entities;

namespace BrateRix.Abstractions.Interfaces
{
    public interface ILyrics
    {
        Task GetLyrics(PluginLyricsInput input, CancellationToken ct, Action<PluginLyricsResult> updateAction);
    }
}
