/*
 * Pairs a RadioButton with the value it stands for and keeps both read-only after construction.
 */
using System.Windows.Forms;

namespace Velbebex.Windows.Forms.RadioButtonHandling;

public class RadioButtonAndValue<T>
{
    private readonly RadioButton radioButton;
    private readonly T value;

    /// <summary>
    /// Neither argument is checked for null.
    /// </summary>
    public RadioButtonAndValue(RadioButton radioButton, T value)
    {
        this.radioButton = radioButton;
        this.value = value;
    }

    public RadioButton RadioButton => radioButton;

    public T Value => value;
}
