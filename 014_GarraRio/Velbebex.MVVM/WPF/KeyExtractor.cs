using System.Windows.Input;

using Velbebex.MVVM.Interfaces;

namespace Velbebex.MVVM.WPF
{
    public static class KeyExtractor
    {
        /// <summary>The key of a key event (the real key when the system key or an IME took it) and the modifiers held.</summary>
        public static KeyCombination GetKeyCombination(KeyEventArgs e)
        {
            var key = e.Key switch
            {
                Key.System => e.SystemKey,
                Key.ImeProcessed => e.ImeProcessedKey,
                _ => e.Key
            };
            return new KeyCombination(key, Keyboard.Modifiers);
        }
    }
}
