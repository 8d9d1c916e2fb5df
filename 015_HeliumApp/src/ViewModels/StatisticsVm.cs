/*
 * Loads the series for the statistics page's charts. Populate opens one repository on the library
 * connection and asks the statistics business for the added-files trend, one trend per file format
 * code, the active user's play trend and the recently played summary. The queries are awaited one
 * after another because they share that single repository, which is disposed when Populate
 * returns. The collection properties are replaced rather than filled and raise no change
 * notification, so the page must read them after Populate completes.
 */
using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using Helium.Abstractions.Interfaces;
using Helium.App.Helpers;
using Helium.App.Infrastructure.Bootstrapper;
using Helium.App.Models;
using Helium.App.Models.Types;
using Helium.Business.Interfaces;
using Helium.Dal.Core;
using Helium.Dal.Core.Abstractions.Interfaces;
using Helium.Dal.Core.Repositories.Base;
using Helium.Core.Utils;
using Telerik.Windows.Controls;

namespace Helium.App.ViewModels
{
    /// <summary>
    /// The statistics page: files added over time, per format, the active user's plays per day and the recently played
    /// summary, read through the statistics business on one repository over the open library.
    /// </summary>
    public class StatisticsVm : ViewModelBase
    {
        // The format codes the statistics store per file (the legend buttons carry the same codes).
        private const int Mp3 = 1, Ogg = 2, Flac = 3, MpegPlus = 4, Wma = 5, M4A = 9, Wave = 13, WavePack = 14, Opus = 17;

        /// <summary>
        /// Backing field for IsBusy; change it only through the property so the animation stays in
        /// step.
        /// </summary>
        private bool _isBusy;

        /// <summary>Starts (true) or stops the page's busy animation.</summary>
        public Action<bool> SetAnimationState { get; set; }

        public bool IsBusy
        {
            get => _isBusy;
            set
            {
                // Setting the same value again does nothing, so the animation callback runs only
                // on a real change.
                if (_isBusy == value) return;
                _isBusy = value;
                OnPropertyChanged(nameof(IsBusy));
                SetAnimationState?.Invoke(value);
            }
        }

        public ObservableCollection<FileTypeTrendItem> AddedTrend { get; private set; } = new();
        public ObservableCollection<FileTypeTrendItem> Mp3Trend { get; private set; } = new();
        public ObservableCollection<FileTypeTrendItem> M4ATrend { get; private set; } = new();
        public ObservableCollection<FileTypeTrendItem> MpegPlusTrend { get; private set; } = new();
        public ObservableCollection<FileTypeTrendItem> OggTrend { get; private set; } = new();
        public ObservableCollection<FileTypeTrendItem> FlacTrend { get; private set; } = new();
        public ObservableCollection<FileTypeTrendItem> WmaTrend { get; private set; } = new();
        public ObservableCollection<FileTypeTrendItem> WaveTrend { get; private set; } = new();
        public ObservableCollection<FileTypeTrendItem> WavePackTrend { get; private set; } = new();
        public ObservableCollection<FileTypeTrendItem> OpusTrend { get; private set; } = new();

        /// <summary>Plays per day of the active user.</summary>
        public ObservableCollection<FileTypeTrendItem> PlayTrend { get; private set; } = new();

        public ObservableCollection<PlayedTimeAgoItem> PlayedHistoryItems { get; private set; } = new();

        /// <summary>The highest day of <see cref="PlayTrend"/>: the play chart's axis maximum.</summary>
        public double MaxValueForMonth { get; private set; }

        /// <summary>
        /// The series captions are fixed text; only the recently played summary is looked up
        /// through TranslationHelper.
        /// </summary>
        public string FilesTitle => "Files";
        public string Mp3Title => "MP3";
        public string M4ATitle => "M4A";
        public string MpegPlusTitle => "MPC";
        public string OggTitle => "OGG";
        public string FlacTitle => "FLAC";
        public string WmaTitle => "WMA";
        public string WaveTitle => "WAV";
        public string WavePackTitle => "WavPack";
        public string OpusTitle => "Opus";

        /// <summary>Reads every series; the queries run one after another on one repository.</summary>
        public async Task Populate()
        {
            var business = ServiceLocator.Instance.StatisticsBusiness;
            var log = ServiceLocator.Instance.Log;
            var connectionProps = ServiceLocator.Instance.Resolve<IConnectionProps>();
            // The repository is built here from the shared connection data and disposed by the
            // using declaration at the end of Populate, after every query has finished.
            using var rep = new RepositoryBase(
                new Connection(ServiceLocator.Instance.ConnectionData, connectionProps), log,
                HeliumGlobal.Instance, connectionProps, ServiceLocator.Instance.Resolve<IFromGenerator>());

            AddedTrend = new ObservableCollection<FileTypeTrendItem>(await business.AddedTrend(rep));
            // Each format gets its own series through Trend, which only wraps the business result
            // in a collection.
            Mp3Trend = await Trend(business, Mp3, rep);
            M4ATrend = await Trend(business, M4A, rep);
            MpegPlusTrend = await Trend(business, MpegPlus, rep);
            OggTrend = await Trend(business, Ogg, rep);
            FlacTrend = await Trend(business, Flac, rep);
            WmaTrend = await Trend(business, Wma, rep);
            WaveTrend = await Trend(business, Wave, rep);
            WavePackTrend = await Trend(business, WavePack, rep);
            OpusTrend = await Trend(business, Opus, rep);
            PlayTrend = new ObservableCollection<FileTypeTrendItem>(await business.PlayTrend(HeliumGlobal.Instance.ActiveUserId, rep));
            // An empty play trend gives an axis maximum of zero, so Max never runs on an empty
            // sequence; for days with 3, 8 and 5 plays the maximum is 8.
            MaxValueForMonth = PlayTrend.Count == 0 ? 0 : PlayTrend.Max(x => x.Count);
            // The business receives a lookup so the summary's texts are fetched by key through
            // TranslationHelper.
            PlayedHistoryItems = await business.PlayedHistoryItems(key => TranslationHelper.GetString(key), rep);
        }

        private static async Task<ObservableCollection<FileTypeTrendItem>> Trend(IStatisticsBusiness business, int fileType, RepositoryBase rep)
        {
            return new ObservableCollection<FileTypeTrendItem>(await business.FileTypeTrend(fileType, rep));
        }
    }
}
