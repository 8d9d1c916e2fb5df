/*
 * Connects MCP tool calls to the live player, running every operation on the WPF dispatcher
 * through OnUiThreadAsync, which throws when no application dispatcher exists. Queueing hands the
 * track list to GeneralAppHelpers for the chosen position. Play and pause work through the
 * player's Pause call. Skipping, stopping and starting from the queue go through IRpcService. The
 * now-playing snapshot reads queue and player state inside a single dispatcher callback.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using Helium.App.Classes.BassHelpers;
using Helium.App.Helpers;
using Helium.App.Models.Types;
using Helium.App.Services;
using Helium.Business.Interfaces;

namespace Helium.App.Features.McpServer;

/// <summary>
/// Live playback backend: queueing goes through the general app helpers used for playing
/// tracks now, next or last; transport controls go through IRpcService.
/// </summary>
public sealed class McpPlaybackService : IMcpPlaybackService {

	private readonly IBassPlayer player;
	private readonly IPlayQueueBusiness playQueue;
	private readonly IRpcService rpcService;

	public McpPlaybackService(IBassPlayer player, IPlayQueueBusiness playQueue, IRpcService rpcService) {
		this.player = player;
		this.playQueue = playQueue;
		this.rpcService = rpcService;
	}

	public Task QueueAsync(IReadOnlyList<HeliumTrack> tracks, McpQueuePosition position) {
		return OnUiThreadAsync(() => {
			List<HeliumTrack> list = tracks.ToList();
			switch (position) {
				case McpQueuePosition.Now:
					GeneralAppHelpers.PlayTracks(list);
					break;
				case McpQueuePosition.Next:
					GeneralAppHelpers.PlayTracksNext(list);
					break;
				case McpQueuePosition.Last:
					GeneralAppHelpers.PlayTracksLast(list);
					break;
			}
		});
	}

	public Task ControlAsync(McpPlayerAction action) {
		return OnUiThreadAsync(() => {
			switch (action) {
				case McpPlayerAction.Play:
					// Pause() is used for both pausing and resuming here: a paused player resumes,
					// a stopped one starts the queue's active track, and a playing one is left
					// alone.
					if (player.IsPaused) {
						player.Pause();
					} else if (!player.IsPlaying) {
						StartActiveTrack();
					}
					break;

				case McpPlayerAction.Pause:
					// Guarded so that a Pause request never resumes an already paused player.
					if (player.IsPlaying) {
						player.Pause();
					}
					break;

				case McpPlayerAction.TogglePlayPause:
					if (player.IsPlaying || player.IsPaused) {
						player.Pause();
					} else {
						StartActiveTrack();
					}
					break;

				case McpPlayerAction.Next:
					rpcService.Next();
					break;

				case McpPlayerAction.Previous:
					rpcService.Previous();
					break;

				case McpPlayerAction.Stop:
					rpcService.Stop();
					break;
			}
		});
	}

	public Task<McpNowPlaying> GetNowPlayingAsync(int upNextCount) {
		return OnUiThreadAsync(() => {
			List<HeliumTrack> queue = playQueue.GetPlayQueue();
			int index = playQueue.ActivePlayQueueIndex;
			// When stopped, the player has no current track, so the queue's active track is
			// reported instead.
			HeliumTrack? current = player.IsPlaying || player.IsPaused ? player.CurrentTrack : playQueue.ActiveTrack;

			// UpNext starts after the active index, clamped at 0; e.g. index 3 with upNextCount 5
			// gives queue items 4 to 8, while index -1 starts from the first item.
			return new McpNowPlaying {
				State = player.IsPlaying ? "Playing" : player.IsPaused ? "Paused" : "Stopped",
				Track = current is not null ? McpTrackSummary.From(current) : null,
				PositionSeconds = player.IsPlaying || player.IsPaused ? (int) player.Position : 0,
				QueueLength = queue.Count,
				QueueIndex = index,
				UpNext = queue.Skip(Math.Max(index + 1, 0)).Take(upNextCount).Select(McpTrackSummary.From).ToList()
			};
		});
	}

	private void StartActiveTrack() {
		List<HeliumTrack> queue = playQueue.GetPlayQueue();
		// An empty queue throws, which faults the returned task rather than silently doing
		// nothing.
		if (queue.Count == 0) {
			throw new InvalidOperationException("The play queue is empty.");
		}
		// A negative active index is clamped so playback starts at the first queue entry.
		rpcService.PlayTrackAtQueueIndex(Math.Max(playQueue.ActivePlayQueueIndex, 0));
	}

	/// <summary>
	/// Wraps the action in a Func returning a dummy value so both overloads share one dispatcher
	/// path.
	/// </summary>
	private static Task OnUiThreadAsync(Action action) => OnUiThreadAsync(() => {
		action();
		return true;
	});

	private static async Task<T> OnUiThreadAsync<T>(Func<T> func) {
		System.Windows.Threading.Dispatcher? dispatcher = Application.Current?.Dispatcher;
		if (dispatcher is null) {
			throw new InvalidOperationException("Helium's UI is not available.");
		}
		// Exceptions thrown by func inside the dispatcher surface to the caller when this await
		// completes.
		return await dispatcher.InvokeAsync(func);
	}

}
