using System;
using System.Windows.Input;
using System.Windows.Threading;

using Velbebex.Common.Types.Keyboard;

namespace Velbebex.Services.RepeatInput
{
    /// <summary>
    ///     Runs a command once when a button is pressed and again and again while it is held: after
    ///     <see cref="InitialDelay" />, every <see cref="RepeatInterval" />, until <see cref="Stop" />.
    ///     The command gets the keyboard modifiers held when the press began.
    /// </summary>
    public sealed class RepeatInputService : IDisposable
    {
        public static readonly TimeSpan InitialDelay = TimeSpan.FromMilliseconds(500);
        public static readonly TimeSpan RepeatInterval = TimeSpan.FromMilliseconds(100);

        private readonly ICommand command;
        private readonly DispatcherTimer timer;
        private KeyboardModifiers modifiers;

        public RepeatInputService(ICommand command)
        {
            this.command = command;
            timer = new DispatcherTimer { Interval = InitialDelay };
            timer.Tick += OnTick;
        }

        public bool IsRepeating => timer.IsEnabled;

        public void Start(KeyboardModifiers keyboardModifiers)
        {
            modifiers = keyboardModifiers;
            Execute();
            timer.Interval = InitialDelay;
            timer.Start();
        }

        public void Stop()
        {
            timer.Stop();
        }

        public void Dispose()
        {
            timer.Stop();
            timer.Tick -= OnTick;
        }

        private void OnTick(object sender, EventArgs e)
        {
            timer.Interval = RepeatInterval;
            if (!command.CanExecute(modifiers))
            {
                timer.Stop();
                return;
            }

            Execute();
        }

        private void Execute()
        {
            if (command.CanExecute(modifiers))
                command.Execute(modifiers);
        }
    }
}

namespace Velbebex.Helpers.Reactive
{
    /// <summary>
    ///     Holds the one request of a kind that is under way (a member being dragged out of a viewport, a
    ///     window being docked) until whoever acts on it completes it.
    /// </summary>
    public class RequestRegister<T> where T : class
    {
        private T request;
        private Action onCompleted;

        public T Request => request;

        /// <summary>
        ///     Registers <paramref name="newRequest" />; <paramref name="completed" /> runs when it is completed.
        ///     A request under way is replaced only when <paramref name="replace" />.
        /// </summary>
        public void RegisterRequest(T newRequest, Action completed, bool replace)
        {
            if (request != null && !replace)
                return;

            request = newRequest;
            onCompleted = completed;
        }

        public void Complete()
        {
            var completed = onCompleted;
            request = null;
            onCompleted = null;
            completed?.Invoke();
        }
    }
}
