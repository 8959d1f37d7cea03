/*
 * Extends NumericUpDown so that changes made through SetValue raise ValueChangedProgramatically,
 * while other changes first go to UserValueChangeConfirmation handlers, which can cancel them and
 * have the old value restored. _preventConfirmation marks an assignment as programmatic while it
 * runs, and _lastVettedValue holds the last accepted value that changes are compared with and
 * reverted to.
 */
#nullable enable
using System.Windows.Forms;
using Velbebex.Windows.ComponentModel.DataAnnotations;

namespace Velbebex.Windows.Forms
{
	public class CancelableNumericUpDown : NumericUpDown
	{
		private decimal _lastVettedValue;
		private bool _preventConfirmation;
		private bool _enableConfirmation = true;

		public event EventHandler? ValueChangedProgramatically;

		public event EventHandler? ValueChangedByUser;

		public event EventHandler<NumericUpDownChangedCancelableEventArgs>? UserValueChangeConfirmation;

		public void SetValue(decimal value)
		{
			_preventConfirmation = true;

			try
			{
				Value = value;
			}
			finally
			{
				_preventConfirmation = false;
			}
		}

		public void OnUserValueChangeConfirmation(NumericUpDownChangedCancelableEventArgs e)
		{
			UserValueChangeConfirmation?.Invoke(this, e);
		}

		public void OnValueChangedProgramatically(EventArgs e)
		{
			ValueChangedProgramatically?.Invoke(this, e);
		}

		public void OnValueChangedByUser(EventArgs e)
		{
			ValueChangedByUser?.Invoke(this, e);
		}

		protected override void OnValueChanged(EventArgs e)
		{
			if (_enableConfirmation is false) return;

			if (_preventConfirmation)
			{
				if (_lastVettedValue != Value)
				{
					base.OnValueChanged(e);
					OnValueChangedProgramatically(new());

					_lastVettedValue = Value;
				}
			}
			else if (_lastVettedValue != Value)
			{
				var eventArgs = new NumericUpDownChangedCancelableEventArgs(false, _lastVettedValue, Value);

				OnUserValueChangeConfirmation(eventArgs);

				if (eventArgs.Cancel)
				{
					// Reverting re-enters OnValueChanged on the programmatic branch, where Value
					// now equals _lastVettedValue, so no event fires; e.g. accepted 5, user enters
					// 7, handler cancels, Value returns to 5 silently.
					_preventConfirmation = true;

					try
					{
						Value = _lastVettedValue;
					}
					finally
					{
						_preventConfirmation = false;
					}
				}
				else
				{
					base.OnValueChanged(e);
					OnValueChangedByUser(new());

					_lastVettedValue = Value;
				}
			}
		}
	}
}
