using System;
using System.ComponentModel;
using System.Windows.Forms;
using BrivaVik.Units;

namespace BrivaVik.Controls;

/// <summary>
/// A <see cref="NumericUpDown"/> supporting units.
/// </summary>
/// <remarks>
/// <para>When designing controls using this control, specify <see cref="Unit"/>. The default
/// is <see langword="null"/>.</para>
/// </remarks>
public class UnitNumericUpDown : NumericUpDown
{
    private UnitBase? unit;
    private EventHandler? unitChanged;

    /// <summary>
    /// Gets or sets the unit used by this <see cref="UnitNumericUpDown"/>.
    /// </summary>
    /// <inheritdoc cref="UnitNumericUpDown"/>
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
    public UnitBase? Unit
    {
        get
        {
            return this.unit;
        }
        set
        {
            if (this.unit!=value)
            {
                this.unit=value;
                this.OnUnitChanged();
            }
        }
    }

    /// <summary>
    /// Initialises a new instance of <see cref="UnitNumericUpDown"/>.
    /// </summary>
    /// <inheritdoc cref="UnitNumericUpDown"/>
    public UnitNumericUpDown()
        : base()
    {
    }

    /// <inheritdoc/>
    protected override void OnTextBoxKeyPress(object? source, KeyPressEventArgs keyEventArgs)
    {
        // With a unit set, key presses skip the base digit filtering, so unit symbols and names
        // can be typed; the text is checked only when it is parsed.
        if (this.unit!=null)
        {
            return;
        }

        base.OnTextBoxKeyPress(source, keyEventArgs);
    }

    /// <inheritdoc/>
    protected decimal Constrain(decimal value)
    {
        if (value<Minimum)
        {
            value=Minimum;
        }
        if (value>Maximum)
        {
            value=Maximum;
        }
        return value;
    }

    /// <inheritdoc/>
    protected override void ValidateEditText()
    {
        // Parsing first means the text rewritten next shows the parsed and clamped value rather
        // than the raw input.
        this.ParseEditText();
        UpdateEditText();
    }

    /// <inheritdoc/>
    protected void ParseEditText()
    {
        if (this.unit!=null)
        {
            try
            {
                // The parsed value is clamped before it is assigned; with Maximum 100, text
                // parsing to 150 sets Value to 100. Any parse or conversion failure keeps the
                // previous Value.
                Value=this.Constrain(Convert.ToDecimal(this.unit.Parse(this.Text).Value));
            }
            catch
            {
                // Leave the value the way it is.
            }
            finally
            {
                // Cleared even on failure, so UpdateEditText does not parse the same text again.
                UserEdit=false;
            }
        }
        else
        {
            base.ParseEditText();
        }
    }

    /// <inheritdoc/>
    protected override void UpdateEditText()
    {
        if (this.unit!=null)
        {
            if (this.UserEdit)
            {
                this.ParseEditText();
            }
            // Marks the next Text assignment as programmatic, so the base does not treat it as a
            // user edit.
            ChangingText=true;
            Text=this.unit.ToString((double)Value);
        }
        else
        {
            base.UpdateEditText();
        }
    }

    /// <inheritdoc/>
    protected void OnUnitChanged()
    {
        // The text is redrawn in the new unit before subscribers are told.
        UpdateEditText();
        unitChanged?.Invoke(this, null);
    }

    /// <summary>
    /// An event that clients can use to be notified whenever the
    /// <see cref="Unit"/> is changed.
    /// </summary>
    public event EventHandler? UnitChanged
    {
        add => this.unitChanged=(EventHandler?)Delegate.Combine(this.unitChanged, value);
        remove => this.unitChanged=(EventHandler?)Delegate.Remove(this.unitChanged, value);
    }
}
