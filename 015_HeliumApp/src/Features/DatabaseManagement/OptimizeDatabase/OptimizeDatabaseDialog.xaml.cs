/*
 * Collects a set of database-maintenance switches in a view model and runs one optimization pass
 * with them. The window class only loads its XAML, and the work lives in OptimizeDatabaseVm, whose
 * OptimizeLibraryCommand calls Execute. Execute copies the switches into an
 * OptimizeDatabaseOptions object on a worker thread and passes it to
 * IOptimizeDatabaseBusiness.Optimize. It gets step reports back through an IProgress, and
 * TranslateOptimizeDatabaseStep turns each report into ProgressText. IsBusy is set for the whole
 * run and cleared on success and in both failure branches; on success the app is shut down after a
 * completion message.
 */
using System.Linq.Expressions;
using System.Windows;
using Helium.App.Dialogs;
using Helium.App.Helpers;
using Helium.Abstractions.Interfaces;
using Helium.App.Helpers.View;
using Helium.App.Infrastructure.Bootstrapper;
using Helium.App.Infrastructure.Commands;
using Helium.App.UserControls;
using System.Threading.Tasks;
using Helium.Dal.Core.Exceptions;
using Helium.Dal.Core;
using Helium.Dal.Core.Progress;
using Helium.Abstractions.Models;
using Helium.Business.Interfaces;
using System;
using System.Windows.Controls;
using RadioButton = System.Windows.Controls.RadioButton;
using CheckBox = System.Windows.Controls.CheckBox;

namespace Helium.App.Features.DatabaseManagement.OptimizeDatabase;

/// <summary>
/// Interaction logic for OptimizeDatabaseDialog.xaml
/// </summary>
public partial class OptimizeDatabaseDialog : ImBaseWindow
{

    public OptimizeDatabaseDialog()
    {
        InitializeComponent();
    }

    private void ImBaseWindow_Loaded(object sender, RoutedEventArgs e)
    {
    }
}

/// <summary>
/// Bindable state for the dialog: nine option flags, a busy flag and a progress line, plus the
/// command that starts the run.
/// </summary>
public class OptimizeDatabaseVm : HeliumViewModelBase
{
    private readonly IOptimizeDatabaseBusiness _optimizeDatabaseBusiness;
    private readonly IImLog _logger;

    public OptimizeDatabaseVm(IOptimizeDatabaseBusiness optimizeDatabaseBusiness,
        IImLog logger)
    {
        _optimizeDatabaseBusiness = optimizeDatabaseBusiness;
        _logger = logger;
        // The command's only action is Execute, so the option flags are read when the command
        // runs, not when it is created.
        OptimizeLibraryCommand = new AsyncCommand(Execute);
    }

    public IAsyncCommand OptimizeLibraryCommand { get; set; }

    private string _progressText;
    private bool _isBusy;
    /// <summary>
    /// Each flag feeds one OptimizeDatabaseOptions member in Execute, but the names do not always
    /// match: OptimizeOptionDatabaseFile feeds OptimizeDatabase and OptimizeAlbums feeds
    /// OptimizeAlbumItems.
    /// </summary>
    private bool _optimizeOptionRepairLabels;
    private bool _optimizeOptionRepairRatings;
    private bool _optimizeOptionRemoveArtistsWithoutTracks;
    private bool _optimizeOptionRemoveOrphanedItems;
    private bool _optimizeAlbums;
    private bool _optimizeAlbumsSyncRecYear;
    private bool _optimizeOptionDatabaseFile;
    private bool _optimizeOptionMissingArtistPictures;
    private bool _optimizeLinkArtistsAndTracks;

    public string ProgressText
    {
        get => _progressText;
        set
        {
            // Skipping equal values means repeated reports of the same step raise PropertyChanged
            // only once; null to null also returns here.
            if (_progressText == value)
            {
                return;
            }

            _progressText = value;
            OnPropertyChanged(() => ProgressText);
        }
    }

    /// <summary>
    /// Unlike ProgressText, IsBusy and the option setters raise PropertyChanged even when the value
    /// is unchanged.
    /// </summary>
    public bool IsBusy
    {
        get => _isBusy;
        set
        {
            _isBusy = value;
            OnPropertyChanged(() => IsBusy);
        }
    }

    public bool OptimizeOptionRepairLabels
    {
        get => _optimizeOptionRepairLabels;
        set
        {
            _optimizeOptionRepairLabels = value;
            OnPropertyChanged(() => OptimizeOptionRepairLabels);
        }
    }

    public bool OptimizeOptionRepairRatings
    {
        get => _optimizeOptionRepairRatings;
        set
        {
            _optimizeOptionRepairRatings = value;
            OnPropertyChanged(() => OptimizeOptionRepairRatings);
        }
    }

    public bool OptimizeOptionRemoveArtistsWithoutTracks
    {
        get => _optimizeOptionRemoveArtistsWithoutTracks;
        set
        {
            _optimizeOptionRemoveArtistsWithoutTracks = value;
            OnPropertyChanged(() => OptimizeOptionRemoveArtistsWithoutTracks);
        }
    }

    public bool OptimizeOptionRemoveOrphanedItems
    {
        get => _optimizeOptionRemoveOrphanedItems;
        set
        {
            _optimizeOptionRemoveOrphanedItems = value;
            OnPropertyChanged(() => OptimizeOptionRemoveOrphanedItems);
        }
    }

    public bool OptimizeAlbums
    {
        get => _optimizeAlbums;
        set
        {
            _optimizeAlbums = value;
            OnPropertyChanged(() => OptimizeAlbums);
        }
    }

    public bool OptimizeAlbumsSyncRecYear
    {
        get => _optimizeAlbumsSyncRecYear;
        set
        {
            _optimizeAlbumsSyncRecYear = value;
            OnPropertyChanged(() => OptimizeAlbumsSyncRecYear);
        }
    }

    public bool OptimizeOptionDatabaseFile
    {
        get => _optimizeOptionDatabaseFile;
        set
        {
            _optimizeOptionDatabaseFile = value;
            OnPropertyChanged(() => OptimizeOptionDatabaseFile);
        }
    }

    public bool OptimizeOptionMissingArtistPictures
    {
        get => _optimizeOptionMissingArtistPictures;
        set
        {
            _optimizeOptionMissingArtistPictures = value;
            OnPropertyChanged(() => OptimizeOptionMissingArtistPictures);
        }
    }

    public bool OptimizeLinkArtistsAndTracks
    {
        get => _optimizeLinkArtistsAndTracks;
        set
        {
            _optimizeLinkArtistsAndTracks = value;
            OnPropertyChanged(() => OptimizeLinkArtistsAndTracks);
        }
    }

    /// <summary>
    /// Runs the optimization once with the current flags. On success it shows the OptimizationDone
    /// text and shuts down the app. An OptimizeDatabaseException is logged and shown as a generic
    /// translated error. Any other exception is logged and shown together with this type's full
    /// name.
    /// </summary>
    public async Task Execute()
    {
        try
        {
            IsBusy = true;
            // Progress<T> captures the SynchronizationContext that is current when it is built, so
            // creating it here on the caller's thread lets reports from the worker update
            // ProgressText on that thread rather than on the background one.
            IProgress<OptimizeDatabaseProgress> optimizeDatabaseProgress = new Progress<OptimizeDatabaseProgress>(progress =>
            {
                ProgressText = TranslateOptimizeDatabaseStep(progress.State);
            });

            // Task.Run moves the business call off the caller's thread; exceptions thrown inside
            // surface at this await and reach the catch blocks below.
            await Task.Run(async () =>
            {
                // The flags are read once here, so toggling a checkbox during the run does not
                // change what gets optimized.
                var optimizeDatabaseOptions = new OptimizeDatabaseOptions()
                {
                    RepairLabels = OptimizeOptionRepairLabels,
                    RepairRatings = OptimizeOptionRepairRatings,
                    RemoveArtistsWithoutTracks = OptimizeOptionRemoveArtistsWithoutTracks,
                    RemoveOrphanedItems = OptimizeOptionRemoveOrphanedItems,
                    OptimizeDatabase = OptimizeOptionDatabaseFile,
                    OptimizeAlbumItems = OptimizeAlbums,
                    OptimizeAlbumsSyncRecYear = OptimizeAlbumsSyncRecYear,
                    OptimizeOptionMissingArtistPictures = OptimizeOptionMissingArtistPictures,
                    OptimizeLinkArtistsAndTracks = OptimizeLinkArtistsAndTracks
                };
                // The progress object is passed straight through; which steps are reported, and in
                // what order, is decided by the business implementation.
                await _optimizeDatabaseBusiness.Optimize(optimizeDatabaseOptions, optimizeDatabaseProgress);
            });

            // Cleared before the message box so the busy state ends as soon as the work does.
            IsBusy = false;
            MessageBoxWindow.ShowMessage(TranslationHelper.GetString("OptimizationDone"));
            // Reached only after Optimize completed without throwing; neither failure branch calls
            // Shutdown, so the app stays running after an error.
            GeneralAppHelpers.Shutdown();
        }
        catch (OptimizeDatabaseException ex)
        {
            // Both failure branches pass report: false; this one shows only a translated message,
            // while the general branch shows the exception itself.
            _logger.Error("Optimize database error.", ex, report: false);
            IsBusy = false;
            MessageBoxWindow.ShowMessage(TranslationHelper.GetString("OptimizeDb_Error_Message"));
        }
        catch (Exception ex)
        {
            _logger.Error("Fatal error in optimize database.", ex, report: false);
            IsBusy = false;
            MessageBoxWindow.ShowErrorMessage(GetType().FullName, ex);
        }
    }

    /// <summary>
    /// Maps a reported step to its translated label. A step without its own arm yields an empty
    /// string, which blanks ProgressText instead of throwing.
    /// </summary>
    private static string TranslateOptimizeDatabaseStep(OptimizeDatabaseStep step)
    {
        return step switch
        {
            OptimizeDatabaseStep.RemoveDuplicateArtistRatings => TranslationHelper.GetString("OptimizeDb_Step_RemoveDuplicateArtistRatings"),
            OptimizeDatabaseStep.RemoveDuplicateAlbumRatings => TranslationHelper.GetString("OptimizeDb_Step_RemoveDuplicateAlbumRatings"),
            OptimizeDatabaseStep.RepairDetailRatings => TranslationHelper.GetString("OptimizeDb_Step_RepairDetailRatings"),
            OptimizeDatabaseStep.RepairArtistAndAlbumRatings => TranslationHelper.GetString("OptimizeDb_Step_RepairArtistAndAlbumRatings"),
            OptimizeDatabaseStep.UpdateArtistTotalCount => TranslationHelper.GetString("OptimizeDb_Step_UpdateArtistTotalCount"),
            OptimizeDatabaseStep.UpdateParentCurrentTrack => TranslationHelper.GetString("OptimizeDb_Step_UpdateParentCurrentTrack"),
            OptimizeDatabaseStep.RecalculateAlbumItemTypes => TranslationHelper.GetString("OptimizeDb_Step_RecalculateAlbumItemTypes"),
            OptimizeDatabaseStep.RemoveOrphanedRatings => TranslationHelper.GetString("OptimizeDb_Step_RemoveOrphanedRatings"),
            OptimizeDatabaseStep.RemoveOrphanedArtists => TranslationHelper.GetString("OptimizeDb_Step_RemoveOrphanedArtists"),
            OptimizeDatabaseStep.RemoveOrphanedAlbumRatings => TranslationHelper.GetString("OptimizeDb_Step_RemoveOrphanedAlbumRatings"),
            OptimizeDatabaseStep.OptimizeDatabase => TranslationHelper.GetString("OptimizeDb_Step_OptimizeDatabase"),
            _ => "",
        };
    }
}
