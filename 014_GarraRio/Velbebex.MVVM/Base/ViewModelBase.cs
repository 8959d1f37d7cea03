using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Reactive.Linq;
using System.Reactive.Subjects;
using System.Runtime.CompilerServices;

namespace Velbebex.MVVM.Base
{
    /// <summary>
    ///     Base of every view-model: property change notification (also as an observable of property
    ///     names), validation errors per property (as validation results with their messages), and disposal.
    /// </summary>
    public abstract class ViewModelBase : Disposable, INotifyPropertyChanged, INotifyDataErrorInfo
    {
        private readonly Subject<string> propertyChanged = new Subject<string>();
        private readonly Subject<string> errorsChanged = new Subject<string>();
        private readonly Dictionary<string, List<System.Windows.Controls.ValidationResult>> errors = new Dictionary<string, List<System.Windows.Controls.ValidationResult>>();

        public event PropertyChangedEventHandler PropertyChanged;

        public event EventHandler<DataErrorsChangedEventArgs> ErrorsChanged;

        public IObservable<string> WhenPropertyChanged => propertyChanged.AsObservable();

        public IObservable<string> WhenErrorsChanged => errorsChanged.AsObservable();

        public bool HasErrors => errors.Values.Any(list => list.Count > 0);

        public IEnumerable GetErrors(string propertyName)
        {
            return errors.TryGetValue(propertyName ?? string.Empty, out var list) ? list.ToArray() : Array.Empty<System.Windows.Controls.ValidationResult>();
        }

        protected void SetErrors(string propertyName, params string[] messages)
        {
            errors[propertyName] = messages.Select(m => new System.Windows.Controls.ValidationResult(false, m)).ToList();
            ErrorsChanged?.Invoke(this, new DataErrorsChangedEventArgs(propertyName));
            errorsChanged.OnNext(propertyName);
        }

        /// <summary>
        ///     Calls <paramref name="handler" /> with the new value each time the property read by
        ///     <paramref name="property" /> changes; disposing the result detaches it.
        /// </summary>
        /// <summary>As <see cref="AttachMethodUp{TValue}" />, with the type of the view-model named (as generated code calls it).</summary>
        public IDisposable AttachMethodUp<TSource, TValue>(System.Linq.Expressions.Expression<Func<TValue>> property, Action<TValue> handler)
        {
            return AttachMethodUp(property, handler);
        }

        public IDisposable AttachMethodUp<TValue>(System.Linq.Expressions.Expression<Func<TValue>> property, Action<TValue> handler)
        {
            return Velbebex.MVVM.Extensions.ExpressionExtensions.AttachMethodUp(this, property, handler);
        }

        protected bool SetProperty<T>(ref T field, T value, [CallerMemberName] string propertyName = null)
        {
            if (EqualityComparer<T>.Default.Equals(field, value))
                return false;

            field = value;
            RaisePropertyChanged(propertyName);
            return true;
        }

        protected void RaisePropertyChanged([CallerMemberName] string propertyName = null)
        {
            if (IsDisposed)
                return;

            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
            propertyChanged.OnNext(propertyName);
        }

        protected override void Dispose(bool disposing)
        {
            propertyChanged.OnCompleted();
            errorsChanged.OnCompleted();
            base.Dispose(disposing);
        }
    }
}
