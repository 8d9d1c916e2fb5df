/*
 * Installs process-wide handlers for unhandled exceptions from the AppDomain, the WPF dispatcher
 * and unobserved tasks, and decides for each one whether the program goes on. The handlers are
 * static, so Init copies the injected services into static fields. Init must therefore run before
 * exceptions can be handled fully. Outcomes are kept in static flags (shutdown request and reason,
 * constraint violation, render failure, blocked file), which other code reads through the static
 * properties. Reports are sent fire-and-forget, and reporting failures are swallowed.
 */
using System;
using System.ComponentModel;
using System.IO;
using System.Threading.Tasks;
using System.Windows;
using Helium.Abstractions.Interfaces;
using Helium.App.Dialogs;
using Helium.App.Features.DatabaseManagement.OptimizeDatabase;
using Helium.App.Helpers;
using Helium.App.Infrastructure.Bootstrapper;
using Helium.App.Infrastructure.Exceptions;
using Helium.App.Infrastructure.Telemetry;
using Helium.Dal.Core.Abstractions.Interfaces;
using Helium.Dal.Core.Exceptions;
using IConnectionData = Helium.Dal.Core.Abstractions.Interfaces.IConnectionData;
using Helium.ErrorReporting;

namespace Helium.App.Infrastructure.Startup;

public class Telemetry : ITelemetry
{
    /// <summary>
    /// These static copies are filled only by Init. The logger and the reporting service are
    /// null-checked before use, so an exception raised before Init is still handled.
    /// </summary>
    private static IImLog _logger;
    private static IConnectionData _connectionData;
    private static IImLicenseManager _imLicenseManager;
    private static IExceptionReportingService _exceptionReportingService;
    private static UpdateInformation _updateInformation;
    /// <summary>
    /// Written only by HandleUnhandledException and read through the properties below.
    /// </summary>
    private static bool _applicationShutDownRequested;
    private static StartupExceptionReason _applicationShutDownReason;
    private static bool _constraintViolationDetected;
    private static bool _knownRenderThreadFailureDetected;
    private static string _applicationControlBlockedFile;

    private IImLog _iLogger;
    private IConnectionData _iConnectionData;
    private IImLicenseManager m_imLicenseManager;
    private IExceptionReportingService _iExceptionReportingService;

    public Telemetry(IImLog logger, IConnectionData connectionData, IImLicenseManager imLicenseManager, IExceptionReportingService exceptionReportingService)
    {
        _iLogger = logger;
        _iConnectionData = connectionData;
        m_imLicenseManager = imLicenseManager;
        _iExceptionReportingService = exceptionReportingService;
    }

    public bool ApplicationShutDownRequested => _applicationShutDownRequested;

    public StartupExceptionReason ApplicationShutDownReason => _applicationShutDownReason;

    public static bool ApplicationShutDownRequestedStatic => _applicationShutDownRequested;

    public static StartupExceptionReason ApplicationShutDownReasonStatic => _applicationShutDownReason;

    public static bool ConstraintViolationDetectedStatic => _constraintViolationDetected;

    public static bool KnownRenderThreadFailureDetectedStatic => _knownRenderThreadFailureDetected;

    public static string ApplicationControlBlockedFileStatic => _applicationControlBlockedFile;

    public UpdateInformation UpdateInformation { get; set; }

    public void Init()
    {
        _iLogger.Debug("Init Telemetry");

        _logger = _iLogger;
        _connectionData = _iConnectionData;
        _imLicenseManager = m_imLicenseManager;
        _exceptionReportingService = _iExceptionReportingService;

        _updateInformation = UpdateInformation;

        AppDomain.CurrentDomain.UnhandledException += OnUnhandledException;
        // Application.Current must already exist here. Calling Init a second time would attach
        // every handler twice.
        Application.Current.DispatcherUnhandledException += OnDispatcherUnhandledException;
        TaskScheduler.UnobservedTaskException += OnUnobservedTaskException;
    }

    private static void OnDispatcherUnhandledException(object sender, System.Windows.Threading.DispatcherUnhandledExceptionEventArgs e)
    {
        // Only dispatcher exceptions come from the UI thread, so only they may show a dialog. The
        // result tells WPF whether to keep running.
        e.Handled = HandleUnhandledException(e.Exception, true);
    }

    private static void OnUnhandledException(object sender, UnhandledExceptionEventArgs e)
    {
        if (e.ExceptionObject is Exception ex)
        {
            // The AppDomain event cannot be cancelled, so its result is ignored. Objects that are
            // not Exceptions are skipped.
            HandleUnhandledException(ex, false);
        }
    }

    private static void OnUnobservedTaskException(object sender, UnobservedTaskExceptionEventArgs e)
    {
        // The first inner exception is handled in place of the AggregateException wrapper when
        // there is one. SetObserved then marks the task exception as handled for the runtime.
        HandleUnhandledException(e.Exception.InnerException ?? e.Exception, false);
        e.SetObserved();
    }

    /// <summary>
    /// The unhandled-exception handler: a start-up exception ends the program with its reason, a constraint violation
    /// offers the database repair once, an exhausted handle quota and a file blocked by application control are
    /// flagged; every other exception is logged, reported and, from the UI thread, shown. Returns whether the program
    /// can go on.
    /// </summary>
    private static bool HandleUnhandledException(Exception ex, bool showError)
    {
        if (ex is StartupException startupException)
        {
            _applicationShutDownRequested = true;
            _applicationShutDownReason = startupException.Reason;
            // Shutdown is queued on the dispatcher rather than called inside the handler.
            // Returning true keeps a dispatcher exception from ending the program at this point.
            Application.Current?.Dispatcher.BeginInvoke(new Action(() => Application.Current.Shutdown()));
            return true;
        }

        _logger?.Error("Unhandled exception", ex, false);
        ExceptionReportContext context = HeliumErrorContextBuilder.Build(_connectionData, _imLicenseManager);

        // Only the exception and its direct inner exception are checked, not the whole chain.
        if (ex is DatabaseConstraintException || ex.InnerException is DatabaseConstraintException)
        {
            ReportFireAndForget(ex, context);
            // The flag makes the repair prompt appear once per run, while every violation is still
            // reported.
            if (!_constraintViolationDetected)
            {
                _constraintViolationDetected = true;
                Application.Current?.Dispatcher.BeginInvoke(new Action(ShowConstraintViolationPrompt));
            }

            return true;
        }

        if (IsUserHandleQuotaExhausted(ex))
        {
            _knownRenderThreadFailureDetected = true;
            ReportFireAndForget(ex, context);
            // Returning false leaves a dispatcher exception of this kind unhandled, and no dialog
            // is shown.
            return false;
        }

        // 0x800711C7: Windows application control (Smart App Control) refused to load a file.
        if (ContainsIoExceptionWithHResult(ex, -2147020345))
        {
            // -2147020345 is the same HResult as ApplicationControlBlock's constant, written in
            // decimal. The loop runs to the end of the chain, so the innermost FileLoadException's
            // file name is the one kept. No report is sent for this case.
            for (Exception current = ex; current != null; current = current.InnerException)
            {
                if (current is FileLoadException fileLoadException)
                {
                    _applicationControlBlockedFile = fileLoadException.FileName;
                }
            }

            return false;
        }

        ReportFireAndForget(ex, context);
        if (showError)
        {
            MessageBoxWindow.ShowErrorMessage(ex.Source, ex);
        }

        return true;
    }

    public static void ShowConstraintViolationPrompt()
    {
        string text = TranslationHelper.GetString("DatabaseConstraintError");
        string database = TranslationHelper.GetString("DatabaseError");

        MessageBoxResult messageBoxResult = MessageBoxWindow.ShowMessageQuery(text, database, MessageBoxButton.YesNo);
        if (messageBoxResult == MessageBoxResult.Yes)
        {
            // The repair dialog is resolved through the service locator only when the user answers
            // Yes. No does nothing.
            var optimizeDatabaseVm = ServiceLocator.Instance.ViewFactory.Resolve<OptimizeDatabaseVm>();
            optimizeDatabaseVm.ShowDialog();
        }
    }

    private static bool IsUserHandleQuotaExhausted(Exception ex)
    {
        if (ex is System.ComponentModel.Win32Exception { NativeErrorCode: 1158 })
        {
            return true;
        }

        // Checks the exception and one inner level only, for native error code 1158.
        return ex.InnerException is System.ComponentModel.Win32Exception { NativeErrorCode: 1158 };
    }

    private static bool ContainsIoExceptionWithHResult(Exception ex, int hResult)
    {
        // Unlike the check above, this walks the whole InnerException chain. A match needs both an
        // IOException (FileLoadException counts as one) and the exact HResult.
        for (Exception current = ex; current != null; current = current.InnerException!)
        {
            if (current is IOException && current.HResult == hResult)
            {
                return true;
            }
        }

        return false;
    }

    public static void ReportUserFeedback(Exception ex, ExceptionReportContext context, string feedback)
    {
        // Feedback that is empty or only whitespace is dropped without a report.
        if (string.IsNullOrWhiteSpace(feedback))
        {
            return;
        }

        // Without a context, a fresh one is built from the static connection data and license
        // manager.
        ExceptionReportContext reportContext = context ?? HeliumErrorContextBuilder.Build(_connectionData, _imLicenseManager, null, null, null, null);
        string message = $"User feedback for {ex.GetType().FullName} (\"{ex.Message}\"): {feedback}";
        _ = ReportMessageFireAndForgetAsync(message, reportContext);
    }

    private static void ReportFireAndForget(Exception ex, ExceptionReportContext context)
    {
        // The returned task is discarded, so the caller never waits. Any exception from the report
        // is caught inside the async method.
        _ = ReportExceptionFireAndForgetAsync(ex, context);
    }

    private static async Task ReportExceptionFireAndForgetAsync(Exception ex, ExceptionReportContext context)
    {
        try
        {
            if (_exceptionReportingService != null)
            {
                await _exceptionReportingService.ReportExceptionAsync(ex, context);
            }
        }
        catch
        {
            // Never let telemetry failures break the application.
        }
    }

    private static async Task ReportMessageFireAndForgetAsync(string message, ExceptionReportContext context)
    {
        try
        {
            if (_exceptionReportingService != null)
            {
                await _exceptionReportingService.ReportMessageAsync(message, context, ExceptionReportSeverity.Info);
            }
        }
        catch
        {
            // Never let telemetry failures break the application.
        }
    }
}
