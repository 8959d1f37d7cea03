using System.ComponentModel;

namespace Velbebex.Windows.Forms;

/// <summary>
///     Provides data for a cancelable change of a <see cref="T:System.Windows.Forms.NumericUpDown" /> value.
/// </summary>
public class NumericUpDownChangedCancelableEventArgs : CancelEventArgs
{
    /// <summary>
    ///     Initializes a new instance of the <see cref="NumericUpDownChangedCancelableEventArgs" />
    ///     class.
    /// </summary>
    /// <param name="cancel">Whether the change is cancelled initially.</param>
    /// <param name="changingFromValue">The current <see cref="P:System.Windows.Forms.NumericUpDown.Value" /> of the control.</param>
    /// <param name="changingToValue">The value to assign to the control.</param>
    public NumericUpDownChangedCancelableEventArgs(
        bool cancel,
        decimal changingFromValue,
        decimal changingToValue
    ) : base(cancel)
    {
        ChangingFromValue = changingFromValue;
        ChangingToValue = changingToValue;
    }

    /// <summary>
    /// Init-only, so handlers cannot reassign it, though an object initializer can override the
    /// constructor argument.
    /// </summary>
    public decimal ChangingFromValue { get; init; }

    /// <summary>
    /// Not checked here against the control's Minimum or Maximum.
    /// </summary>
    public decimal ChangingToValue { get; init; }
}
