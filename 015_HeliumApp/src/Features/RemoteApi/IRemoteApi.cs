/*
 * Contract for a remote API: Start takes an executable path and a URI, and implementations also
 * report whether they are connected and publish player state.
 */
using System;
using System.Threading.Tasks;
using Helium.Dal.Core;

namespace Helium.App.Features.RemoteApi;

public interface IRemoteApi
{
	Task Start(string exePath, Uri uri);

	Task Stop();

	bool IsConnected { get; }

	Task PublishPlayerState(PlayerState state);

	Task PropagateStateChanged();
}
