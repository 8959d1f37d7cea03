using System;
using System.Threading;

namespace Velbebex.Common
{
    /// <summary>
    /// Runs named work items on the system thread pool; an exception of a work item is traced, not lost.
    /// </summary>
    public static class ThreadPool
    {
        public static void StartNew(WaitCallback callback, string name, object state)
        {
            if (callback == null)
            {
                throw new ArgumentNullException(nameof(callback));
            }

            System.Threading.ThreadPool.QueueUserWorkItem(s =>
            {
                try
                {
                    callback(s);
                }
                catch (Exception ex)
                {
                    Tracer.WriteError("Work item '" + name + "' failed.");
                    Tracer.WriteException(ex, true);
                }
            }, state);
        }
    }
}
