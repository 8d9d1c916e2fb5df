/*
 * Shows a modal busy window with the given title and message and sets the wait cursor. Dispose
 * closes the window and restores the prior cursor override, so the object is meant to wrap long
 * work in a using block.
 */
using System;
using System.Windows.Input;
using Streamer.Launcher.Views.Windows;
using Telerik.Windows.Controls;
using Task = System.Threading.Tasks.Task;

namespace Streamer.Launcher.Infrastructure.Helpers
{
    public class BusyWindowFactory : IDisposable
    {
        private readonly Cursor _previousCursor;
        
        private readonly BusyWindow _window;

        public BusyWindowFactory(string title, string message)
        {
            _previousCursor = Mouse.OverrideCursor;
            Mouse.OverrideCursor = Cursors.Wait;

            var vm = new BusyWindowViewModel
            {
                Title = title,
                Message = message
            };

            _window = new BusyWindow
            {
                DataContext = vm
            };

            // ShowDialog blocks, so it is queued on the caller's synchronization context and the
            // constructor returns at once. The constructor must therefore run where a
            // synchronization context exists, such as the UI thread.
            _ = Task.Factory.StartNew(() => _window.ShowDialog(),
                System.Threading.CancellationToken.None,
                System.Threading.Tasks.TaskCreationOptions.None,
                System.Threading.Tasks.TaskScheduler.FromCurrentSynchronizationContext());
        }



        public void Dispose()
        {
            _window.Close();
            Mouse.OverrideCursor = _previousCursor;
        }
    }
}
