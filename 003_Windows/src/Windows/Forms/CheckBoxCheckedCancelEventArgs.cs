/*
 * Carries the from and to CheckState of a pending check change, plus a Cancel flag handlers can
 * set to reject it.
 */
using System.ComponentModel;
using System.Windows.Forms;

namespace Velbebex.Windows.Forms
{
	public class CheckBoxCheckedCancelEventArgs : CancelEventArgs
	{
		public CheckBoxCheckedCancelEventArgs(bool cancel, CheckState changingFromValue, CheckState changingToValue)
			: base(cancel)
		{
			ChangingFromValue = changingFromValue;
			ChangingToValue = changingToValue;
		}

		public CheckState ChangingFromValue { get; init; }

		public CheckState ChangingToValue { get; init; }
	}
}
