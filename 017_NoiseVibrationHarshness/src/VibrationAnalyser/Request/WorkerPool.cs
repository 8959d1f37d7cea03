/*
 * Runs queued delegates on four worker threads started in the constructor. Enqueue and the workers
 * share one queue guarded by mutex: Enqueue wraps the delegate with its owning Request, adds it
 * and wakes the waiting threads, and each worker takes items one at a time and runs them outside
 * the lock. Dispose queues a null marker that makes every worker return, then calls Cancel on each
 * item still queued.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using System.Windows.Forms;
using NoiseVibrationHarshness;

sealed class WorkerPool
    :IDisposable
{
    /// <summary>
    /// Null doubles as the shutdown signal, which is why DrainQueue skips null entries.
    /// </summary>
    private const CancellableInvocation ShutdownMarker = null;
    private readonly Queue<CancellableInvocation> queue = new Queue<CancellableInvocation>();
    private readonly object mutex = new object();
    private readonly List<Thread> threads;
    /// <summary>
    /// Set once Dispose has run, so a second Dispose returns at once.
    /// </summary>
    private bool isOpen = false;

    public WorkerPool()
    {
        threads = new List<Thread>();

        for (int i = 0; i < 4; i++)
        {
            Thread t = new Thread(new ThreadStart(DoWorkInThread)) { Name = "RequestThread # {0}" };

            threads.Add(t);

            t.Start();

        }
    }

    public void DrainQueue()
    {
        lock(mutex)
        {
            foreach (CancellableInvocation item in queue)
            {
                if (item == null)
                    continue;
                item.Cancel();
            
            }
        }
    }

    public void Enqueue(MethodInvoker additionalMethod, Request owner )
    {
        CancellableInvocation  item = new CancellableInvocation(additionalMethod, owner);
       
        lock ( mutex)
        {

            queue.Enqueue(item);

            Monitor.PulseAll(mutex);

        }

    }

    public void Dispose()
    {
        Dispose(true);
        GC.SuppressFinalize(this);
    }

    protected void Dispose(bool disposing)
    {
        if (isOpen)
            return;

        if (disposing)
        {
            lock(mutex)
            {
                 Monitor.PulseAll(mutex);
                
                queue.Enqueue(ShutdownMarker);
            
                // DrainQueue takes the same lock again, which Monitor allows for the thread that
                // already owns it.
                DrainQueue();
                isOpen = true;
            }
        
        }
    }

    private void DoWorkInThread()
    {

        lock (mutex)
        {
            while (true)
            {
                WaitForWork();

                while (queue.Count > 0)
                {
                    // The marker is peeked, not dequeued, so it stays at the head and every other
                    // worker also sees it and returns.
                    if (queue.Peek() == ShutdownMarker)
                        return;

                    CancellableInvocation msg = queue.Dequeue();

                    // execute the work in the message without holding on to the monitor or lock.
                    Monitor.Exit(mutex);

                    try
                    {
                        msg.Invoke();
                    }
                    finally
                    {
                        // Re-entering in finally keeps the lock count balanced for the enclosing
                        // lock statement, even when Invoke throws and the exception ends the
                        // thread.
                        Monitor.Enter(mutex);
                    }
                }

                //if we are here then there is nothing for us to work on, we will exit when disposed.
            }
        }
    }

    private void WaitForWork()
    {
        // Must be called while holding mutex, which Wait releases while blocked. The loop rechecks
        // because PulseAll wakes all four threads for a single item, and another thread may take
        // it first.
        while (queue.Count == 0)
        {
            Monitor.Wait(mutex);
        }
    }
}
