/*
 * A yield instruction that blocks the running thread for a fixed span, or less if the event is
 * signaled first.
 */
using System.Threading;

namespace PrintSpooling.Coroutines
{
	public class WaitForTime : YieldInstruction
	{
		public WaitForTime(System.TimeSpan timeout)
		{
			this.timeout = timeout;
		}

		public override void Execute(AutoResetEvent syncObject)
		{
			syncObject.WaitOne(timeout, false);
		}

		readonly System.TimeSpan timeout;
	}
}
