using System;
using System.Reactive.Concurrency;
using System.Threading;
using Velbebex.MVVM.Interfaces;

namespace Velbebex.MVVM.Interfaces
{
    /// <summary>Hands work to the thread that owns the user interface.</summary>
    public interface ISynchronizer
    {
    }
}

namespace Velbebex.MVVM.Base
{
    /// <summary>
    /// Holds the synchronization context, the background scheduler, the exception filter and the id of the
    /// user-interface thread that the view models work with.
    /// </summary>
    public class Synchronizer : ISynchronizer
    {
        private readonly SynchronizationContext context;
        private readonly IScheduler backgroundScheduler;
        private readonly Func<Exception, bool> exceptionHandler;
        private readonly int uiThreadId;

        public Synchronizer(SynchronizationContext context, IScheduler backgroundScheduler, Func<Exception, bool> exceptionHandler, int uiThreadId)
        {
            this.context = context;
            this.backgroundScheduler = backgroundScheduler;
            this.exceptionHandler = exceptionHandler;
            this.uiThreadId = uiThreadId;
        }
    }
}
