using System;
using System.Collections.ObjectModel;
using System.Threading.Tasks;
using Helium.Abstractions.Interfaces;
using Helium.App.Infrastructure.Bootstrapper;
using Helium.App.Models;
using Helium.App.Models.Types;
using Helium.Core.Utils;
using Helium.Dal.Core;
using Helium.Dal.Core.Repositories.Base;
using Telerik.Windows.Controls;

namespace Helium.App.ViewModels
{
    /// <summary>
    /// The "played on this day" page: the tracks played on a day, read through the statistics business. The page
    /// numbers the rows right after <see cref="Refresh"/>, so the read completes before it returns.
    /// </summary>
    public class PlayedThisDayVm : ViewModelBase
    {
        public ObservableCollection<HeliumTrack> Tracks { get; } = new();

        public void Refresh(DateTime date)
        {
            // Off the UI thread, so the business's awaits do not wait for the blocked dispatcher.
            var tracks = Task.Run(async () =>
            {
                var connectionProps = ServiceLocator.Instance.Resolve<IConnectionProps>();
                using var rep = new RepositoryBase(
                    new Connection(ServiceLocator.Instance.ConnectionData, connectionProps), ServiceLocator.Instance.Log,
                    HeliumGlobal.Instance, connectionProps, ServiceLocator.Instance.Resolve<IFromGenerator>());
                return await ServiceLocator.Instance.StatisticsBusiness.GetTracksForDayAsync(date, rep);
            }).GetAwaiter().GetResult();

            Tracks.Clear();
            foreach (var track in tracks)
                Tracks.Add(track);
        }
    }
}
