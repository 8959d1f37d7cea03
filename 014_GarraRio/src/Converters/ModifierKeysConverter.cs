/*
 * Translates WPF ModifierKeys flags into KeyboardModifiers flags; only Control, Shift and Alt
 * carry over.
 */
using Velbebex.Common.Types.Keyboard;
using System.Windows.Input;

namespace Converters;

internal static class ModifierKeysConverter
{
    public static KeyboardModifiers ToKeyboardModifiers(this ModifierKeys modifierKeys)
    {
        // Each check is independent, so Control|Shift gives CTRL|SHIFT. ModifierKeys.None, or
        // Windows alone, yields NONE.
        KeyboardModifiers results = KeyboardModifiers.NONE;

        if (modifierKeys.HasFlag(ModifierKeys.Control))
        {
            results |= KeyboardModifiers.CTRL;
        }

        if (modifierKeys.HasFlag(ModifierKeys.Shift))
        {
            results |= KeyboardModifiers.SHIFT;
        }

        if (modifierKeys.HasFlag(ModifierKeys.Alt))
        {
            results |= KeyboardModifiers.ALT;
        }

        return results;
    }
}
