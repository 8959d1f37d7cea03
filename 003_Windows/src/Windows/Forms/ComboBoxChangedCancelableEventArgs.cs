/*
 * Carries the previous and new combo box selection indexes of a pending change, with a Cancel flag
 * handlers can set to reject it.
 */
using System.ComponentModel;

namespace Velbebex.Windows.Forms
{
	public class ComboBoxChangedCancelableEventArgs : CancelEventArgs
	{
		public ComboBoxChangedCancelableEventArgs(bool cancel, int changingFromIndex, int changingToIndex)
			: base(cancel)
		{
			ChangingFromIndex = changingFromIndex;
			ChangingToIndex = changingToIndex;
		}

		public int ChangingFromIndex { get; init; }

		public int ChangingToIndex { get; init; }
	}
}
