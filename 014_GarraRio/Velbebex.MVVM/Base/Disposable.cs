using System;
using System.Reactive;
using System.Reactive.Disposables;
using System.Reactive.Subjects;

namespace Velbebex.MVVM.Base
{
    /// <summary>
    ///     Base of the view-models: owns the subscriptions handed to <see cref="ShouldDispose" /> and
    ///     tells <see cref="WhenDisposing" /> once when it is disposed.
    /// </summary>
    public abstract class Disposable : IDisposable
    {
        private readonly CompositeDisposable disposables = new CompositeDisposable();
        private readonly Subject<IDisposable> disposing = new Subject<IDisposable>();

        public bool IsDisposed { get; private set; }

        /// <summary>Tells the object itself once, as it is disposed.</summary>
        public IObservable<IDisposable> WhenDisposing => disposing;

        public T ShouldDispose<T>(T disposable) where T : IDisposable
        {
            if (IsDisposed)
                disposable?.Dispose();
            else if (disposable != null)
                disposables.Add(disposable);
            return disposable;
        }

        public void Dispose()
        {
            if (IsDisposed)
                return;

            IsDisposed = true;
            disposing.OnNext(this);
            disposing.OnCompleted();
            Dispose(true);
            disposables.Dispose();
            disposing.Dispose();
        }

        protected virtual void Dispose(bool disposing)
        {
        }
    }
}
