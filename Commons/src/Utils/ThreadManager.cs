using System;
using System.Threading;

namespace Commons.Utils
{
    /// <summary>
    /// Makes the program's worker threads: named background threads, left unstarted for the
    /// caller to configure and start.
    /// </summary>
    public static class ThreadManager
    {
        public static Thread CreateThread(string name, Action action)
        {
            return new Thread(() => action()) { Name = name, IsBackground = true };
        }

        public static void Sleep(int milliseconds)
        {
            Thread.Sleep(milliseconds);
        }
    }
}
