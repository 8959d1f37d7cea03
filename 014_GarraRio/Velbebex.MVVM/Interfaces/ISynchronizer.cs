/*
 * Declares how work is moved between the UI thread and the background: two Rx schedulers, and
 * calls that run an action or function on the main thread or in the background, fire-and-forget,
 * blocking or as a task.
 */
using System;
using System.Reactive.Concurrency;
using System.Threading.Tasks;

namespace Velbebex.MVVM.Interfaces
{
    /// <summary>Runs work on the UI thread or in the background.</summary>
    public interface ISynchronizer
    {
        IScheduler MainScheduler { get; }

        IScheduler BackgroundScheduler { get; }

        void InvokeOnMainThread(Action action);

        Task InvokeOnMainThreadAsync(Action action);

        /// <summary>
        /// The returned task carries the function's result back to the caller.
        /// </summary>
        Task<T> InvokeOnMainThreadAsync<T>(Func<T> function);

        void ExecuteOnMainThreadBlocking(Action action);

        Task ExecuteOnMainThreadAsync(Action action);

        void InvokeInBackground(Action action, object state = null);

        Task<T> InvokeInBackgroundAsync<T>(Func<T> function);
    }

}
