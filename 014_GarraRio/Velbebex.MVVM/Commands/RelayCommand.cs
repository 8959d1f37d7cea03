/*
 * Wraps delegates as an ICommand for bindings, with an optional condition that enables it.
 */
using System;
using System.Windows.Input;

namespace Velbebex.MVVM.Commands
{
    /// <summary>A command that runs a delegate, enabled while its optional condition holds.</summary>
    public class RelayCommand : ICommand
    {
        private readonly Action<object> execute;
        private readonly Func<object, bool> canExecute;

        /// <summary>
        /// Adapts parameterless delegates by ignoring the parameter. A null condition stays null,
        /// so the command is always enabled.
        /// </summary>
        public RelayCommand(Action execute, Func<bool> canExecute = null)
            : this(_ => execute(), canExecute == null ? null : _ => canExecute())
        {
        }

        public RelayCommand(Action<object> execute, Func<object, bool> canExecute = null)
        {
            this.execute = execute;
            this.canExecute = canExecute;
        }

        public event EventHandler CanExecuteChanged;

        public bool CanExecute(object parameter) => canExecute == null || canExecute(parameter);

        public void Execute(object parameter)
        {
            // The condition is checked again, so a direct call on a disabled command does nothing.
            if (CanExecute(parameter))
                execute(parameter);
        }

        /// <summary>
        /// Owners call this when the condition's inputs change, since nothing in this class raises
        /// CanExecuteChanged by itself.
        /// </summary>
        public void RaiseCanExecuteChanged() => CanExecuteChanged?.Invoke(this, EventArgs.Empty);
    }

    public class RelayCommand<T> : RelayCommand
    {
        /// <summary>
        /// A parameter not of type T, such as null or a string for RelayCommand&lt;int&gt;, reaches
        /// the delegates as default(T), which is 0 in that case.
        /// </summary>
        public RelayCommand(Action<T> execute, Func<T, bool> canExecute = null)
            : base(p => execute(p is T t ? t : default), canExecute == null ? null : p => canExecute(p is T t ? t : default))
        {
        }
    }
}
