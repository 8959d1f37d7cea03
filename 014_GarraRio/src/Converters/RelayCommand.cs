/*
 * Adapts a routed-event-style callback to ICommand: Execute calls it with a null sender and new
 * RoutedEventArgs, and CanExecute defers to an optional predicate.
 */
using System.Windows.Input;

namespace Converters;

internal sealed class RelayCommand : ICommand {
    private readonly System.Windows.RoutedEventHandler execute;

    private readonly System.Func<bool> canExecute;

    public event System.EventHandler CanExecuteChanged;

    public RelayCommand(System.Windows.RoutedEventHandler execute, System.Func<bool> canExecute = null) {
        this.execute = execute;
        this.canExecute = canExecute;
    }

    public bool CanExecute(object parameter) {
        // With no predicate the command is always enabled.
        if (canExecute != null) {
            return canExecute();
        }

        return true;
    }

    /// <summary>
    /// Nothing raises this automatically; callers must call it when the predicate's inputs change
    /// so bound controls query CanExecute again.
    /// </summary>
    public void RaiseCanExecuteChanged() {
        if (CanExecuteChanged != null) {
            CanExecuteChanged(this, System.EventArgs.Empty);
        }
    }

    /// <summary>
    /// The command parameter is ignored.
    /// </summary>
    public void Execute(object parameter) {
        System.Windows.RoutedEventHandler handler = execute;
        if (handler == null) {
            return ;
        }

        handler?.Invoke(null, new System.Windows.RoutedEventArgs());
    }
}
