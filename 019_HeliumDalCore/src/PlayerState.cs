/*
 * Settable playback-status fields passed to IRemoteHub.GotPlayerState. Volume is an int here,
 * though SetVolume takes a double.
 */
using System;

namespace Helium.Dal.Core;

public class PlayerState
{
	public double Position { get; set; }
	public int Volume { get; set; }
	public string Filename { get; set; }
	public int State { get; set; }
	public int Rating { get; set; }
	public int ActiveSubtrack { get; set; }
	public int Id { get; set; }
	public int Index { get; set; }
	public int Hash { get; set; }
}
