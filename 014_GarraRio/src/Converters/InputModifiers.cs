using System.Windows.Input;
using Velbebex.Common.Types.Keyboard;

namespace Converters;

/// <summary>Helpers for the keyboard modifier state</summary>
internal static class InputModifiers
{
	/// <summary>Returns the keyboard modifier state of the current keyboard device</summary>
	/// <returns>
	///     The cross-platform keyboard modifier state from
	///     <see cref="P:System.Windows.Input.Keyboard.Modifiers" />.
	/// </returns>
	public static KeyboardModifiers CurrentModifiers()
	{
		// Reads the keyboard state at call time. Nothing is cached between calls.
		return ModifierKeysConverter.ToKeyboardModifiers(Keyboard.Modifiers);
	}
}
