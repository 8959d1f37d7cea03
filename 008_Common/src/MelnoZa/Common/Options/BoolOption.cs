/*
 * Holds a boolean setting as a cached value plus a default, accepting either a bool or a string
 * that bool.Parse accepts, and mirrors it into a WinForms check box once CreateControl has built
 * one. Assigning Value pushes the new value into the box through UpdateControl, while ticking the
 * box flows back into the cached value through ControlCheckedChanged. Dispose releases the check
 * box if one was created.
 */
namespace MelnoZa.Common.Options;

using Velbebex.Common;

using System;

public class BoolOption : Option, IDisposable
{
    public BoolOption(string name, bool defaultValue)
        : base(name)
    {
        // Both fields start from defaultValue, so a new option reads its default until Value is
        // assigned.
        this.cachedValue = this.cachedDefaultValue = defaultValue;
    }

    public BoolOption(string name, bool defaultValue, bool enabled)
        : this(name, defaultValue)
    {
        this.Enabled = enabled;
    }

    public override object DefaultValue
    {
        get { return this.cachedDefaultValue; }
        set
        {
            // Only bool and string are accepted; null or any other type falls through to the final
            // else and throws, with a null value leaving the type name empty in the message.
            if (value is bool)
                this.cachedDefaultValue = (bool)value;
            else if (value is string)
            {
                // bool.Parse accepts "true" or "false" in any case and ignores surrounding
                // whitespace, so " TRUE " parses while "1" or "yes" throws.
                try { this.cachedDefaultValue = bool.Parse((string)value); }
                catch (Exception ex)
                {
                    Tracer.WriteException(ex);
                    // The parse failure is traced first and then replaced by an ArgumentException
                    // naming the property.
                    throw new ArgumentException(
                        "TheValueNeedsToBeASuccessfullyParseableBooleanValue",
                        "DefaultValue");
                }
            }
            else
                throw new ArgumentException("Value '" + ((value != null) ? value.GetType().Name : null) + "' is not a valid default value for a Boolean Option.", "DefaultValue");
        }
    }

    public override object Value
    {
        get { return this.cachedValue; }
        set
        {
            // check that the value is actually a boolean
            if (value is bool)
            {
                bool booleanValue = (bool)value;
                this.cachedValue = booleanValue;
            }
            else if (value is string)
            {

                try
                {
                    this.cachedValue = bool.Parse((string)value);
                }
                catch (Exception exp)
                {
                    Tracer.WriteException(exp);
                    throw new ArgumentException(
                        "TheValueNeedsToBeASuccessfullyParseableBooleanValue",
                        "Value");
                }
            }
            else
            {
                throw new ArgumentException("Value '" + ((value != null) ? value.GetType().Name : null) + "' is not a valid value for a Boolean Option.", "Value");
            }

            // Before CreateControl there is no box, so the value is only cached and picked up when
            // the control is built.
            if (this.checkBox != null)
                this.UpdateControl();
        }
    }

    public override System.Windows.Forms.Control CreateControl()
    {
        // Enabled is copied once here; later changes reach the box through OnEnabledChanged.
        this.checkBox = new System.Windows.Forms.CheckBox {
            Enabled = Enabled
        };

        // The box is filled before the handler is attached, so this first assignment does not run
        // ControlCheckedChanged.
        this.UpdateControl();
        this.checkBox.CheckedChanged += this.ControlCheckedChanged;

        return this.checkBox;
    }

    public override void UpdateControl()
    {
        // Value guards this call, but calling it directly before CreateControl throws.
        if (this.checkBox == null)
            throw new ArgumentNullException("Check box");

        // Setting Checked raises CheckedChanged, but the handler then finds the box equal to
        // cachedValue and does nothing, so no loop forms.
        this.checkBox.Checked = this.cachedValue;
    }

    #region IDisposable pattern
    public void Dispose()
    {
        this.Dispose(true);
        GC.SuppressFinalize(this);
    }

    protected virtual void Dispose(bool disposing)
    {
        // The flag makes a second Dispose call a no-op.
        if (!this.disposed)
        {
            this.disposed = true;
            if (disposing)
            {
                System.Windows.Forms.CheckBox cb = this.checkBox;
                if (cb != null)
                    cb.Dispose();
            }
        }
    }
    #endregion

    protected override void OnEnabledChanged()
    {
        System.Windows.Forms.CheckBox cb = this.checkBox;
        if (cb != null)
            cb.Enabled = this.Enabled;
        base.OnEnabledChanged();
    }

    void ControlCheckedChanged(object sender, EventArgs e)
    {
        if (this.checkBox != null)
        {
            // This comparison skips changes that came from UpdateControl, where the cached value
            // already matches the box.
            if (this.cachedValue != this.checkBox.Checked)
            {
                this.TraceValueChangedByUI(this.cachedValue.ToString(), this.checkBox.Checked.ToString());
                this.cachedValue = this.checkBox.Checked;
            }
        }
    }
    bool cachedValue;
    bool cachedDefaultValue;
    /// <summary>
    /// Null until CreateControl runs.
    /// </summary>
    System.Windows.Forms.CheckBox? checkBox;
    bool disposed;
}
