/*
 * Debounces commands so that only the last item enqueued within a quiet window runs. Each Enqueue
 * cancels the previous item's token and starts a run that waits out the window. The run then takes
 * a one-slot semaphore, so executions never overlap, and a superseded run exits without executing.
 * IsPending and PendingChanged track whether a run is still outstanding. A count of live runs
 * defers disposal of the semaphore until the last run finishes.
 */
using System;
using System.Threading;
using System.Threading.Tasks;

namespace Helium.Upnp.Transport
{
    public sealed class CoalescingCommandQueue<T> : IDisposable
    {
        private readonly TimeSpan _window;
        private readonly Func<T, CancellationToken, Task> _execute;
        private readonly Action<Exception> _onError;
        private readonly object _gate = new();
        private readonly SemaphoreSlim _executionSlot = new(1, 1);
        private CancellationTokenSource? _debounce;
        private Task _tail = Task.CompletedTask;
        private bool _isPending;
        private bool _disposed;
        private int _activeRuns;

        public CoalescingCommandQueue(
            TimeSpan window,
            Func<T, CancellationToken, Task> execute,
            Action<Exception> onError)
        {
            _window = window;
            _execute = execute;
            _onError = onError;
        }

        public bool IsPending
        {
            get { lock (_gate) return _isPending; }
        }

        public event EventHandler? PendingChanged;

        public void Enqueue(T item)
        {
            lock (_gate)
            {
                if (_disposed)
                    return;

                // Cancelling the old token ends its delay, or stops it before or during execution.
                // With a 300 ms window, A enqueued at 0 ms and B at 100 ms leave only B, which
                // runs near 400 ms.
                _debounce?.Cancel();
                _debounce?.Dispose();
                var cts = new CancellationTokenSource();
                _debounce = cts;
                _activeRuns++;
                // _tail holds only the newest run, and that run is what DrainAsync returns.
                _tail = RunTrackedAsync(item, cts.Token);
            }
            SetPending(true);
        }

        public Task DrainAsync()
        {
            lock (_gate)
                return _tail;
        }

        public void Cancel()
        {
            lock (_gate)
            {
                if (_debounce == null)
                    return;
                _debounce.Cancel();
            }
        }

        private async Task RunAsync(T item, CancellationToken debounceToken)
        {
            try { await Task.Delay(_window, debounceToken).ConfigureAwait(false); }
            catch (TaskCanceledException) { return; }

            await _executionSlot.WaitAsync().ConfigureAwait(false);
            try
            {
                // The token may be cancelled while the run waits for the slot, so it is checked
                // again before executing.
                if (debounceToken.IsCancellationRequested) return;
                await _execute(item, debounceToken).ConfigureAwait(false);
            }
            catch (Exception ex)
            {
                _onError(ex);
            }
            finally
            {
                _executionSlot.Release();
                // A superseded run leaves the pending flag alone, because the newer run still owns
                // it.
                if (!debounceToken.IsCancellationRequested)
                    SetPending(false);
            }
        }

        private async Task RunTrackedAsync(T item, CancellationToken debounceToken)
        {
            try { await RunAsync(item, debounceToken).ConfigureAwait(false); }
            finally
            {
                bool disposeSlot;
                // The semaphore is disposed once: by Dispose if no runs are live, or else by the
                // last run to finish after disposal.
                lock (_gate) disposeSlot = --_activeRuns == 0 && _disposed;
                if (disposeSlot) _executionSlot.Dispose();
            }
        }

        private void SetPending(bool pending)
        {
            lock (_gate)
            {
                // PendingChanged is raised only on a real change, and outside the lock, so
                // handlers can read IsPending.
                if (_isPending == pending) return;
                _isPending = pending;
            }
            PendingChanged?.Invoke(this, EventArgs.Empty);
        }

        public void Dispose()
        {
            bool disposeSlot;
            lock (_gate)
            {
                if (_disposed) return;
                _disposed = true;
                _debounce?.Cancel();
                _debounce?.Dispose();
                _debounce = null;
                disposeSlot = _activeRuns == 0;
            }
            // Otherwise the last run still in flight disposes the semaphore when it finishes.
            if (disposeSlot) _executionSlot.Dispose();
        }
    }
}
