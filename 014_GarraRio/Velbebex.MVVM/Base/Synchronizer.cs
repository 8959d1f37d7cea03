/*
 * Moves work onto a main scheduler or a background scheduler, taking the thread that constructs
 * the instance as the main thread. Fire-and-forget calls go through Guarded, so the exception
 * handler sees what they throw. Task-returning calls made off the main thread report exceptions
 * through their tasks instead.
 */
using System;
using System.Reactive.Concurrency;
using System.Reactive.Linq;
using System.Reactive.Threading.Tasks;
using System.Threading;
using System.Threading.Tasks;

using Velbebex.Interfaces.Diagnostics;
using Velbebex.MVVM.Interfaces;

namespace Velbebex.MVVM.Base
{
    /// <summary>
    ///     Runs work on the main (dispatcher) scheduler or on the background scheduler; exceptions of
    ///     fire-and-forget work go to the exception handler.
    /// </summary>
    public sealed class Synchronizer : ISynchronizer
    {
        private readonly ISynchronizedExceptionHandler exceptionHandler;
        private readonly int mainThreadId;

        public Synchronizer(IScheduler mainScheduler, IScheduler backgroundScheduler, ISynchronizedExceptionHandler exceptionHandler, int maximumBackgroundWork)
        {
            MainScheduler = mainScheduler;
            BackgroundScheduler = backgroundScheduler;
            this.exceptionHandler = exceptionHandler;
            // Only this thread counts as main. If the instance is constructed elsewhere, calls
            // made from the dispatcher thread are queued instead of run inline.
            mainThreadId = Thread.CurrentThread.ManagedThreadId;
        }

        public IScheduler MainScheduler { get; }

        public IScheduler BackgroundScheduler { get; }

        private bool OnMainThread => Thread.CurrentThread.ManagedThreadId == mainThreadId;

        public void InvokeOnMainThread(Action action)
        {
            // On the main thread the action runs inline and finishes before this returns.
            // Otherwise it is queued and this returns at once.
            if (OnMainThread)
                Guarded(action);
            else
                MainScheduler.Schedule(() => Guarded(action));
        }

        public Task InvokeOnMainThreadAsync(Action action)
        {
            // Wraps the action as a function returning a dummy true, so both overloads share one
            // path.
            return InvokeOnMainThreadAsync(() =>
            {
                action();
                return true;
            });
        }

        public Task<T> InvokeOnMainThreadAsync<T>(Func<T> function)
        {
            // On the main thread the function runs now, so an exception it throws reaches the
            // caller directly instead of faulting the returned task.
            if (OnMainThread)
                return Task.FromResult(function());

            return Observable.Start(function, MainScheduler).ToTask();
        }

        public void ExecuteOnMainThreadBlocking(Action action)
        {
            // Running inline here avoids the main thread waiting on work queued to that same
            // thread. Off it, Wait rethrows a failure wrapped in an AggregateException.
            if (OnMainThread)
                action();
            else
                InvokeOnMainThreadAsync(action).Wait();
        }

        public Task ExecuteOnMainThreadAsync(Action action)
        {
            return InvokeOnMainThreadAsync(action);
        }

        public void InvokeInBackground(Action action, object state = null)
        {
            BackgroundScheduler.Schedule(() => Guarded(action));
        }

        public Task<T> InvokeInBackgroundAsync<T>(Func<T> function)
        {
            return Observable.Start(function, BackgroundScheduler).ToTask();
        }

        /// <summary>
        /// The filter catches only when a handler exists and its Handle returns true. Otherwise the
        /// exception propagates, out of the scheduler when the action was queued.
        /// </summary>
        private void Guarded(Action action)
        {
            try
            {
                action();
            }
            catch (Exception ex) when (exceptionHandler != null && exceptionHandler.Handle(ex))
            {
            }
        }
    }
}
