/*
 * One async RunScript call taking a filename and optional tracks, null by default.
 */
using NeonScripting.Models;

namespace Helium.App.Features.JsEngine;

public interface IJsEngine
{
	Task<bool> RunScript(string filename, IEnumerable<NeonScriptTrack>? defaultTracks = null);
}
