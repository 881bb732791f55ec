/*
 * Timer that raises Tick from a background loop awaiting Task.Delay. Start creates a new
 * cancellation source and runs a loop bound to its token, and Stop cancels that token. Tick is
 * raised on a thread-pool thread, not the caller's.
 */
using System;
using System.Threading;
using System.Threading.Tasks;

namespace SELDENOR.Mobile.Core.Utils
{
    public class TimerWithTaskDelay : IDisposable
    {
        public event EventHandler Tick;


        private CancellationTokenSource _cancellationTokenSource;

        private TimeSpan _interval;
        public TimeSpan Interval
        {
            get { return _interval; }
            set
            {
                // Restarting applies the new interval at once; the old loop exits through its
                // cancelled token.
                if (IsEnabled)
                {
                    Stop();
                    _interval = value;
                    Start();
                }
                else
                    _interval = value;
            }
        }

        private bool _isEnabled;
        public bool IsEnabled
        {
            get { return _isEnabled; }
            set
            {
                // The setter only delegates, since Start and Stop update _isEnabled themselves.
                if (_isEnabled == value)
                    return;

                if (value)
                    Start();
                else
                    Stop();
            }
        }

        public void Start()
        {
            if (_isEnabled)
                return;

            _isEnabled = true;
            var cancellationToken = (_cancellationTokenSource = new CancellationTokenSource()).Token;
            Task.Run(() => Run(cancellationToken));
        }

        public void Stop()
        {
            if (!_isEnabled)
                return;

            _isEnabled = false;
            _cancellationTokenSource.Cancel();
        }

        private async void Run(CancellationToken cancellationToken)
        {
            // Each run keeps the token of its own start, so a run stopped by a restart ends.
            while (!cancellationToken.IsCancellationRequested)
            {
                try
                {
                    // Cancelling during the delay throws, the catch absorbs it, and the loop
                    // condition then ends the run.
                    await Task.Delay(_interval, cancellationToken);

                    // Skips the tick when Stop happens as the delay completes; an exception thrown
                    // by a Tick handler is also absorbed and the loop continues.
                    if (!cancellationToken.IsCancellationRequested)
                        Tick?.Invoke(this, EventArgs.Empty);
                }
                catch
                {

                }
            }

        }

        public void Dispose()
        {
            // Only the current source is disposed; the finalizer calls this too.
            _cancellationTokenSource?.Dispose();
        }

        ~TimerWithTaskDelay()
        {
            Dispose();
        }

    }
}
