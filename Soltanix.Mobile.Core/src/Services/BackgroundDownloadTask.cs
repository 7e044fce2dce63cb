/*
 * Defines a task-based Timer that waits dueTime, then starts the callback on the thread pool every
 * period until it is disposed. UploadTask has no members.
 */
using System;
using System.Threading.Tasks;
using System.Threading;
using Cirrious.MvvmCross.Plugins.Messenger;

namespace Soltanix.Mobile.Core.Services
{
	internal sealed class Timer : CancellationTokenSource, IDisposable
	{
		public Timer(TimerCallback callback, Object state, int dueTime, int period)
		{
			Task.Delay(dueTime, Token)
				.ContinueWith(async (t, s) =>
					{
						var tuple = (Tuple<TimerCallback, Object>)s;
						while (!IsCancellationRequested)
						{
							// The callback is started but not awaited, so a run that takes longer
							// than period overlaps the next one.
							Task.Run (() => tuple.Item1(tuple.Item2));
							await Task.Delay(period);
						}
					}, Tuple.Create(callback, state), CancellationToken.None,
					TaskContinuationOptions.NotOnCanceled | TaskContinuationOptions.NotOnFaulted | TaskContinuationOptions.ExecuteSynchronously,
					TaskScheduler.Default);
		}
		public void Dispose() { Cancel(); }
	}


	public class UploadTask
	{
		public UploadTask ()
		{
		}
	}
}
