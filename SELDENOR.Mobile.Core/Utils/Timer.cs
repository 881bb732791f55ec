using System;
using System.Threading;
using System.Threading.Tasks;

namespace SELDENOR.Mobile.Core.Utils
{
	/// <summary>
	/// Raises Tick on a thread-pool thread, not on the caller's thread, once per Interval until
	/// stopped.
	/// </summary>
	public class Timer : IDisposable
	{
		private ManualResetEvent _stoppingEvent;
		private ManualResetEvent _stoppedEvent;

		private TimeSpan _interval;
		private bool _isEnabled;

		public event EventHandler Tick;

		public Timer()
		{
			this._stoppingEvent = new ManualResetEvent(false);
			this._stoppedEvent = new ManualResetEvent(false);
		}

		public TimeSpan Interval
		{
			get { return _interval; }
			set
			{
				// Changing Interval while the timer runs restarts the loop so the new value
				// applies.
				if (IsEnabled)
				{
					Stop();
					_interval = value;
					Start();
				}
				else
				{
					_interval = value;
				}
			}
		}

		public bool IsEnabled
		{
			get { return _isEnabled; }
			set
			{
				if (_isEnabled == value)
				{
					return;
				}

				if (value)
				{
					Start();
				}
				else
				{
					Stop();
				}
			}
		}

		public void Start()
		{
			if (_isEnabled)
			{
				return;
			}

			_isEnabled = true;

			// Each run waits on its own event, so a Stop signalled late cannot reach a later run.
			var stopping = _stoppingEvent = new ManualResetEvent(false);

			Task.Run(() =>
			{
				Run(stopping);
			});
		}

		public void Stop()
		{
			if (!_isEnabled)
			{
				return;
			}

			// Reset before the loop can see the stop, so its exit signal is not cleared.
			_stoppedEvent.Reset();
			_isEnabled = false;

			// The loop is signalled at once, so it ends even when the pool starts the task late.
			// Stop returns at once. The wait for the loop to exit happens on a separate task.
			_stoppingEvent.Set();
			Task.Run(() =>
			{
				_stoppedEvent.WaitOne();
			});
		}

		private void Run(ManualResetEvent stopping)
		{
			while (_isEnabled)
			{
				if (stopping.WaitOne(_interval))
				{
					break;
				}

				// Checked again after waking, so a Stop during the wait raises no final Tick.
				if (_isEnabled)
				{
					var tick = Tick;
					if (tick != null)
					{
						tick(this, EventArgs.Empty);
					}
				}
			}

			_stoppedEvent.Set();
		}

		public void Dispose()
		{
			if (_stoppingEvent != null)
			{
				_stoppingEvent.Dispose();
				_stoppingEvent = null;
			}

			if (_stoppedEvent != null)
			{
				_stoppedEvent.Dispose();
				_stoppedEvent = null;
			}
		}

		~Timer()
		{
			this.Dispose();
		}
	}
}
