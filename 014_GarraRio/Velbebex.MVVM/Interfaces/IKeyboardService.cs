using System;
using System.Collections.Generic;
using System.Windows.Input;

namespace Velbebex.MVVM.Interfaces
{
    /// <summary>A key with the modifier keys held with it.</summary>
    public readonly record struct KeyCombination(Key Key, ModifierKeys Modifiers)
    {
        public override string ToString() => Modifiers == ModifierKeys.None ? Key.ToString() : $"{Modifiers}+{Key}";
    }

    /// <summary>The keyboard shortcuts of the application.</summary>
    public interface IKeyboardService
    {
        void Register(KeyCombination keyCombination, Action action);

        /// <summary>Runs the shortcut of <paramref name="keyCombination" />; false when there is none.</summary>
        bool HandleKeySequence(KeyCombination keyCombination);
    }

    public sealed class KeyboardService : IKeyboardService
    {
        private readonly Dictionary<KeyCombination, Action> shortcuts = new Dictionary<KeyCombination, Action>();

        public void Register(KeyCombination keyCombination, Action action)
        {
            lock (shortcuts)
                shortcuts[keyCombination] = action;
        }

        public bool HandleKeySequence(KeyCombination keyCombination)
        {
            Action action;
            lock (shortcuts)
                if (!shortcuts.TryGetValue(keyCombination, out action))
                    return false;

            action();
            return true;
        }
    }
}
