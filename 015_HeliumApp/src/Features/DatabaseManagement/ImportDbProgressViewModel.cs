/*
 * Runs a database import on a worker thread and turns the step reports coming back from the
 * business layer into bound status text and progress values for the import window. PerformImport
 * is the entry point: it creates the Progress<T> handler and the CancellationTokenSource and binds
 * itself to the business layer before PerformImportInternal starts the work. The business layer
 * reports through UpdateUiMultipleSteps; Progress<T> runs the handler on the synchronization
 * context current when PerformImport ran. The step index selects a translation key from one of two
 * step lists depending on IsNewerHeliumDatabase. The returned bool is true only when the import
 * finished without an exception.
 */
using System;
using System.Collections.Generic;
using System.Linq.Expressions;
using System.Threading;
using System.Threading.Tasks;
using Helium.Abstractions.Interfaces;
using Helium.App.Dialogs;
using Helium.App.Helpers;
using Helium.App.Helpers.View;
using Helium.App.Types;
using Helium.Business.Interfaces;
using Helium.Dal.Core.Abstractions.Interfaces;
using Helium.Abstractions.Types;
using IConnectionData = Helium.Dal.Core.Abstractions.Interfaces.IConnectionData;

namespace Helium.App.Features.DatabaseManagement;

public class ImportDbProgressViewModel : HeliumViewModelBase, IProgressUpdater, ICancellation
{
    /// <summary>
    /// ImportConnectionData and IsNewerHeliumDatabase must be set before PerformImport, because the
    /// worker thread reads them when the import starts.
    /// </summary>
    public IConnectionData ImportConnectionData { get; set; }
    public bool IsNewerHeliumDatabase { get; set; }
    public IProgress<ImportProgressReport> Progress { get; set; }

    private string _statusText;
    /// <summary>
    /// This setter and the five below raise a change notification on every assignment, even when
    /// the value is unchanged.
    /// </summary>
    public string StatusText
    {
        get => _statusText;
        set
        {
            _statusText = value;
            OnPropertyChanged(() => StatusText);
        }
    }

    private bool _indeterminateProgressBarVisible;
    public bool IndeterminateProgressBarVisible
    {
        get => _indeterminateProgressBarVisible;
        set
        {
            _indeterminateProgressBarVisible = value;
            OnPropertyChanged(() => IndeterminateProgressBarVisible);
        }
    }

    private bool _currentProgressBarVisible;
    public bool CurrentProgressBarVisible
    {
        get => _currentProgressBarVisible;
        set
        {
            _currentProgressBarVisible = value;
            OnPropertyChanged(() => CurrentProgressBarVisible);
        }
    }

    private bool _mainProgressBarVisible;
    public bool MainProgressBarVisible
    {
        get => _mainProgressBarVisible;
        set
        {
            _mainProgressBarVisible = value;
            OnPropertyChanged(() => MainProgressBarVisible);
        }
    }

    private int _progressMain;
    public int ProgressMain
    {
        get => _progressMain;
        set
        {
            _progressMain = value;
            OnPropertyChanged(() => ProgressMain);
        }
    }

    private int _progressCurrent;
    public int ProgressCurrent
    {
        get => _progressCurrent;
        set
        {
            _progressCurrent = value;
            OnPropertyChanged(() => ProgressCurrent);
        }
    }
    
    /// <summary>
    /// Created anew by each PerformImport call, so GetCancellationToken must not be read before
    /// PerformImport has run.
    /// </summary>
    private CancellationTokenSource _cancelTokenSource;
    private readonly IImportDatabaseBusiness _importDatabaseBusiness;
    
    /// <summary>
    /// Twenty-nine translation keys indexed by step number, so valid steps are 0 to 28.
    /// </summary>
    private readonly List<string> _progressStepNames =
    [
        "ImportDbProgress1",
        "ImportDbProgress2",
        "ImportDbProgress3",
        "ImportDbProgress4",
        "ImportDbProgress5",
        "ImportDbProgress6",
        "ImportDbProgress7",
        "ImportDbProgress8",
        "ImportDbProgress9",
        "ImportDbProgress10",
        "ImportDbProgress11",
        "ImportDbProgress12",
        "ImportDbProgress13",
        "ImportDbProgress14",
        "ImportDbProgress15",
        "ImportDbProgress16",
        "ImportDbProgress17",
        "ImportDbProgress18",
        "ImportDbProgress19",
        "ImportDbProgress20",
        "ImportDbProgress21",
        "ImportDbProgress22",
        "ImportDbProgress23",
        "ImportDbProgress24",
        "ImportDbProgress25",
        "ImportDbProgress26",
        "ImportDbProgress27",
        "ImportDbProgress28",
        "ImportDbProgress29"
    ];

    /// <summary>
    /// Steps 0 to 23 match the standard list, indices 24 to 31 hold eight _Neon keys, and indices
    /// 32 to 35 continue with keys 25 to 28, giving 36 entries; ImportDbProgress29 is not included.
    /// </summary>
    private readonly List<string> _progressStepNamesNeon =
    [
        "ImportDbProgress1",
        "ImportDbProgress2",
        "ImportDbProgress3",
        "ImportDbProgress4",
        "ImportDbProgress5",
        "ImportDbProgress6",
        "ImportDbProgress7",
        "ImportDbProgress8",
        "ImportDbProgress9",
        "ImportDbProgress10",
        "ImportDbProgress11",
        "ImportDbProgress12",
        "ImportDbProgress13",
        "ImportDbProgress14",
        "ImportDbProgress15",
        "ImportDbProgress16",
        "ImportDbProgress17",
        "ImportDbProgress18",
        "ImportDbProgress19",
        "ImportDbProgress20",
        "ImportDbProgress21",
        "ImportDbProgress22",
        "ImportDbProgress23",
        "ImportDbProgress24",
        "ImportDbProgress25_Neon",
        "ImportDbProgress26_Neon",
        "ImportDbProgress27_Neon",
        "ImportDbProgress28_Neon",
        "ImportDbProgress29_Neon",
        "ImportDbProgress30_Neon",
        "ImportDbProgress31_Neon",
        "ImportDbProgress32_Neon", 
        "ImportDbProgress25",
        "ImportDbProgress26",
        "ImportDbProgress27",
        "ImportDbProgress28"
    ];

    public ImportDbProgressViewModel(IImportDatabaseBusiness importDatabaseBusiness)
    {
        _importDatabaseBusiness = importDatabaseBusiness;
    }

    /// <summary>
    /// Task.Run checks the token only before the delegate starts; a cancellation surfaces here only
    /// as an OperationCanceledException, which is turned into false.
    /// </summary>
    private async Task<bool> PerformImportInternal()
    {
        try
        {
            await Task.Run(() =>
            {
                _importDatabaseBusiness.ImportDatabase(ImportConnectionData, IsNewerHeliumDatabase);
                
                // Set right after ImportDatabase returns, from the worker thread rather than
                // through Progress, switching the display to an indeterminate bar with the caching
                // text.
                StatusText = TranslationHelper.GetString("CachingData");
                CurrentProgressBarVisible = false;
                IndeterminateProgressBarVisible = true;
            }, _cancelTokenSource.Token);

            return true;
        }
        catch (OperationCanceledException)
        {
            return false;
        }
        catch (Exception ex)
        {
            // The error is shown through the UI-thread helper and then swallowed, so callers see
            // only false.
            GeneralAppHelpers.InvokeOnUiThread(() =>
            {
                MessageBoxWindow.ShowErrorMessage(GetType().FullName, ex);
            });

            return false;
        }
    }
    
    public async Task<bool> PerformImport()
    {
        // Handler for each report; it updates the text, the main step value and the bar mode.
        Progress = new Progress<ImportProgressReport>(value =>
        {
            if (IsNewerHeliumDatabase)
            {
                // A step outside the list leaves the previous status text in place, though
                // ProgressMain below still takes the raw step.
                if (value.CurrentStep >= 0 && value.CurrentStep < _progressStepNamesNeon.Count)
                {
                    // Both numbers are shown one-based: CurrentStep 0 with TotalSteps 35 reads as
                    // "Step 1/36", so TotalSteps is treated as the last step index.
                    StatusText = $"{TranslationHelper.GetString(this._progressStepNamesNeon[value.CurrentStep])} - {TranslationHelper.GetString("Step")} {value.CurrentStep + 1}/{value.TotalSteps + 1}";
                }
            }
            else
            {
                if (value.CurrentStep >= 0 && value.CurrentStep < _progressStepNames.Count)
                {
                    StatusText = $"{TranslationHelper.GetString(this._progressStepNames[value.CurrentStep])} - {TranslationHelper.GetString("Step")} {value.CurrentStep + 1}/{value.TotalSteps + 1}";
                }
            }
            
            ProgressMain = value.CurrentStep;

            // 101 marks progress of unknown length: the indeterminate bar replaces the determinate
            // one, and ProgressCurrent keeps its last value.
            if (value.CurrentProgress == 101)
            {
                if (!IndeterminateProgressBarVisible)
                {
                    IndeterminateProgressBarVisible = true;
                    CurrentProgressBarVisible = false;
                }
            }
            else
            {
                // Switches back only when needed, so repeated reports of 0 to 100 do not re-raise
                // the visibility notifications.
                if (IndeterminateProgressBarVisible)
                {
                    IndeterminateProgressBarVisible = false;
                    CurrentProgressBarVisible = true;
                }

                ProgressCurrent = value.CurrentProgress;
            }
        });
        // Created before BindInterfaces so the token is available as soon as the business layer
        // holds this object.
        _cancelTokenSource = new CancellationTokenSource();
        
        // This object is passed twice, once for each role: progress updater and cancellation
        // source.
        _importDatabaseBusiness.BindInterfaces(this, this);
        
        return await PerformImportInternal();
    }

    #region ICancellation and IProgressUpdater stuff
    
    public CancellationToken GetCancellationToken => _cancelTokenSource.Token;
    
    /// <summary>
    /// Single-value updates are ignored; only UpdateUiMultipleSteps changes the display.
    /// </summary>
    public void UpdateUi(int value)
    {
    }
    
    /// <summary>
    /// Used to update the progress for multiple steps
    /// </summary>
    /// <param name="value"> The amount done, between 0 and 100. Report 101 for infinite progress. </param>
    /// <param name="totalSteps">Number of steps</param>
    /// <param name="currentStep">The current step, numbering starts at 0</param>
    /// <param name="subValue">Sub value to give more granularity inside one step</param>
    /// <param name="subTotal">Sub value total</param>
    public void UpdateUiMultipleSteps(int value, int totalSteps, int currentStep, int subValue = 0, int subTotal = 0)
    {
        // subValue and subTotal are not forwarded, so they have no effect on the display; Report
        // may be called from any thread because Progress<T> posts the handler to its captured
        // context.
        Progress.Report(new ImportProgressReport
        {
            CurrentProgress = value,
            TotalSteps = totalSteps,
            CurrentStep = currentStep
        });
    }
    
    #endregion
}
