using System;
using System.Threading;

namespace Warehouse.Data.ThreadPool
{
	/// <summary>What a background job ended with: its error, if it threw.</summary>
	public class WorkFinishedEventArgs : EventArgs
	{
		public WorkFinishedEventArgs (Exception error)
		{
			Error = error;
		}

		public Exception Error { get; }
	}

	/// <summary>
	/// A job for <see cref="JobPool"/>: the method and its argument (the caller's objects, e.g. its
	/// transaction context); Finished tells when it returned.
	/// </summary>
	public partial class JobWrapper
	{
		private readonly ParameterizedThreadStart start;
		private readonly object argument;

		public JobWrapper (ParameterizedThreadStart start, object argument)
		{
			this.start = start;
			this.argument = argument;
		}

		public bool IsFinished { get; private set; }

		public event EventHandler<WorkFinishedEventArgs> Finished;

		internal void Run ()
		{
			Exception error = null;
			try {
				start (argument);
			} catch (Exception ex) {
				error = ex;
				Business.ErrorHandling.LogException (ex);
			}
			IsFinished = true;
			Finished?.Invoke (this, new WorkFinishedEventArgs (error));
		}
	}

	/// <summary>Runs the jobs of the data models in the background, each on a thread of the pool.</summary>
	public class JobPool
	{
		public void EnqueueJob (JobWrapper job)
		{
			System.Threading.ThreadPool.QueueUserWorkItem (_ => job.Run ());
		}
	}
}

