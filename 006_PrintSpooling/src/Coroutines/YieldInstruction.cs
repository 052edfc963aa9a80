/*
 * The base for steps a coroutine yields; Run calls Execute with the machine's event.
 */
using System.Threading;

using System.Diagnostics.CodeAnalysis;

namespace PrintSpooling.Coroutines
{
	public abstract class YieldInstruction
	{
		public abstract void Execute(AutoResetEvent syncObject);
	}
}
