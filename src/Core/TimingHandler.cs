/*
 * Runs a callback once after a delay or repeatedly, and returns a handle whose Stop or Dispose
 * cancels that handle's own token source. Each factory creates a handle and starts Wait or
 * Periodically without awaiting it. Periodically hands a heartbeat to Wait, which runs it after
 * the start delay. The heartbeat then repeats the action through Wait at the call interval, and
 * can restart the whole pass for extra loops. IsRunning is set true only while a non-zero Wait
 * delay is pending.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using UnityEngine;

namespace ValroBex.Core
{
	public class TimingHandler : IDisposable
	{
		private CancellationTokenSource _cancellationTokenSource;
                /// <summary>
                /// Counts restarts for the whole handle and is never reset. With loopTimes 2 there
                /// are three passes: 0&lt;2 restarts, 1&lt;2 restarts, and 2&lt;2 stops.
                /// </summary>
                private int _loopTimesCalled;

		public bool IsRunning { get; private set; }

		/// <summary>
		/// Because the constructor is private, handles come only from the factories, each with its
		/// own token source, so stopping one handle leaves the others running.
		/// </summary>
		private TimingHandler()
		{
			_cancellationTokenSource = new CancellationTokenSource();
                        _loopTimesCalled = 0;
		}

		public static TimingHandler CallDelayed(float delaySeconds, Action action)
		{
			TimingHandler timingHandler = new TimingHandler();
			timingHandler.Wait(delaySeconds, action);
			return timingHandler;
		}

		public static TimingHandler CallPeriodically(float callInterval, Action action)
		{
			return CallPeriodically(0f, callInterval, action);
		}

		public static TimingHandler CallPeriodically(float delayAtStart, float callInterval, Action action)
		{
			TimingHandler timingHandler = new TimingHandler();
			timingHandler.Periodically(delayAtStart, callInterval, action);
			return timingHandler;
		}

		public static TimingHandler CallPeriodically(float delayAtStart, float callInterval, int times, Action action)
		{
			TimingHandler timingHandler = new TimingHandler();
			timingHandler.Periodically(delayAtStart, callInterval, times, action);
			return timingHandler;
		}
		
		public static TimingHandler CallPeriodically(float delayAtStart, float callInterval, int times, int loopTimes, float loopCallInterval, Action action)
		{
			TimingHandler timingHandler = new TimingHandler();
			timingHandler.Periodically(delayAtStart, callInterval, times, loopTimes, loopCallInterval, action);
			return timingHandler;
		}

		/// <summary>
		/// Cancel alone leaves the token source undisposed; Dispose both cancels and disposes it.
		/// </summary>
		public void Stop()
		{
			_cancellationTokenSource.Cancel();
		}

		private async Task Wait(float waitSeconds, Action completionCallback)
		{
			if (!_cancellationTokenSource.IsCancellationRequested)
			{
				// A zero delay invokes the callback synchronously, before the factory returns, and
				// IsRunning stays false.
				if (waitSeconds == 0f)
				{
					completionCallback?.Invoke();
				}
				else
				{
					IsRunning = true;

					try
					{
						// A cancellation during the delay lands in a catch below, so the callback
						// is skipped.
						await Task.Delay(TimeSpan.FromSeconds(waitSeconds), _cancellationTokenSource.Token);
						IsRunning = false;
						completionCallback?.Invoke();
					}
					catch (TaskCanceledException)
					{
						IsRunning = false;
					}
					catch (ObjectDisposedException)
					{
						IsRunning = false;
					}
				}
			}
		}

		public void Dispose()
		{
			_cancellationTokenSource.Cancel();
			_cancellationTokenSource.Dispose();
		}

		private void Periodically(float delayAtStart, float callInterval, Action action)
		{
			// int.MaxValue makes the count effectively unbounded; the loop only stops on
			// cancellation.
			Periodically(delayAtStart, callInterval, int.MaxValue, action);
		}

		private void Periodically(float delayAtStart, float callInterval, int times, Action action)
		{
			// A loopTimes of 0 means a single pass with no restart.
			Periodically(delayAtStart, callInterval, times, 0, 0f, action);
		}

		private void Periodically(float delayAtStart, float callInterval, int times, int loopTimes, float loopCallInterval, Action action)
		{
			if (_cancellationTokenSource.IsCancellationRequested)
			{
				return;
			}

			int timesCalled = 0;

			// The first call comes right when the start delay ends, and then times-1 more follow,
			// each after callInterval. For example, delay 1, interval 2 and times 3 call at 1s, 3s
			// and 5s.
			Action heartbeat = async () =>
			{
				action?.Invoke();
				timesCalled++;

				while (timesCalled < times)
				{
					if (callInterval == 0) await Task.Yield(); // a call each frame, not all of them at once
					await Wait(callInterval, action);
					// This counts a wait even if it was cancelled; the check that follows then
					// ends the loop.
					timesCalled++;

					// Wait swallows the cancellation, so this check is what breaks the loop.
					if (_cancellationTokenSource.IsCancellationRequested)
					{
						IsRunning = false;
						break;
					}
				}

				// The next pass waits loopCallInterval before its first call and restarts the
				// per-pass count.
				if (!_cancellationTokenSource.IsCancellationRequested
				    && _loopTimesCalled < loopTimes)
				{
					_loopTimesCalled += 1;
					Periodically(loopCallInterval, callInterval, times, loopTimes, loopCallInterval, action);
				}
			};

			// The Task is discarded, so the factory returns while the start delay runs.
			Wait(delayAtStart, heartbeat);
		}
	}
}
