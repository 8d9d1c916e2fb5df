/*
 * Contract for a host with Start and Stop calls that receives shared dependencies, including a
 * factory delegate that yields an ILastfmSubmitter whenever invoked.
 */
using System;
using Helium.Abstractions.Interfaces;
using Helium.Abstractions.Interfaces.Api;
using ZalreLia.Abstractions.Interfaces;
using Neon.Api.Pcl.Models.Interfaces;

namespace Helium.App.Interfaces.Api
{
  public interface IApiHost
  {
    void Start();
    void Stop();

    void RegisterSharedDependencies(IRemoteActions remoteActions, IGeneralSettings generalSettings, IUserManager userManager, Func<ILastfmSubmitter> lastFmSubmitterFactory);
  }
}
