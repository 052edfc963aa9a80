/*
 * Tracks one print job's status through the StateMachine loop. Each Coroutine pass refreshes the
 * job and copies its JobStatus into State, which raises StateChanged when the status differs. Run
 * stops once the status carries the Deleted flag. The coroutine yields null, so one pass follows
 * the next without any wait between polls.
 */
using System;
using System.Collections;
using System.Printing;

using PrintSpooling.Coroutines;

namespace PrintSpooling.Printing
{
	public class PrintJobStatusMonitor : StateMachine<PrintJobStatus>
	{
		public PrintJobStatusMonitor(PrintQueue queue, int jobId)
		{
			// If the lookup or refresh throws, job is left null, so Run exits at once and Filename
			// and PrinterName return empty strings.
			try
			{
				job = queue.GetJob(jobId);
				job.Refresh();
			}
			catch (Exception)
			{
				job = null;
			}
		}

		public PrintJobStatusMonitor(PrintSystemJobInfo job)
		{
			this.job = job;
		}

		public string Filename
		{
			get
			{
				if (job == null) return String.Empty;
				job.Refresh();
				return job.JobName;
			}
		}

		public string PrinterName
		{
			get
			{
				if (job == null) return String.Empty;
				job.Refresh();
				return job.HostingPrintQueue.Name;
			}
		}

		protected override bool ShouldContinue()
		{
			if (job == null) return false;
			return !StateMatchesFlag(PrintJobStatus.Deleted);
		}

		protected override IEnumerator Coroutine()
		{
			job.Refresh();
			State = job != null ? job.JobStatus : PrintJobStatus.None;
			yield return null;
		}

		readonly PrintSystemJobInfo job;
	}
}
