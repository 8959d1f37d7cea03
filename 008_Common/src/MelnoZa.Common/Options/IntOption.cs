/*
 * Holds an integer setting with a default and a RangeI of allowed values, and edits it through a
 * TextBox. Values arrive either through Value, which accepts ints, invariant-culture strings or
 * anything Convert.ToInt32 handles and rejects numbers outside the limits, or from the text box
 * when it loses focus, where out-of-range input is clamped after a message box. Both paths raise
 * OnChanged only when the stored number actually differs. UpdateControl throws until CreateControl
 * has made the text box, so callers guard on Control first.
 */
using System;
using System.Globalization;
using System.Windows.Forms;
using MelnoZa.Common.Properties;
using Velbebex.Common;
using BrivaVik.Ranges;

namespace MelnoZa.Common.Options
{

    public class IntOption : Option
    {
        private int defaultValue;
        private RangeI limits;
        private int value;
        private Control? control;

        public IntOption(string name) : this(name, 0)
        { }

        /// <summary>
        /// Without explicit limits the allowed range is built from 0 and 255.
        /// </summary>
        public IntOption(string name, int defaultValue) : this(name, defaultValue, 0, 255)
        { }

        public IntOption(string name, int defaultValue, int min, int max) : this(name, defaultValue,new RangeI(min, max))
        { }

        public IntOption(string name, int defaultValue, RangeI limits) : base(name)
        {
            // The current value starts out equal to the default.
            value = this.defaultValue = defaultValue;
            this.limits = limits;
        }

        public override object? DefaultValue 
        { 
            get => defaultValue;
            // Accepts a boxed int or a string parsed with the invariant culture, and any other
            // type throws; unlike Value, this setter does not consult the limits.
            set
            {
                switch (value)
                {
                    case int i:
                        defaultValue = i;
                        break;
                    case string s:
                        try
                        {
                            defaultValue = int.Parse(s, CultureInfo.InvariantCulture);
                        }
                        catch (Exception e)
                        {
                            // The parse failure is logged through Tracer and replaced by an
                            // ArgumentException for the caller.
                            Tracer.WriteException(e, true);
                            throw new ArgumentException(Resources.ArgumentException_CouldNotParseValueAsAnInteger, Resources.ExceptionArgument_TheDefaultValue);
                        }
                        break;
                    default:
                        throw new ArgumentException(Resources.ArgumentException_OnlyIntgerValuesCanBeHandled, Resources.ExceptionArgument_TheDefaultValue);
                }
            }
        }

        public override object? Value
        {
            get => value;
            set
            {
                int val;
                // Conversion is tried in order: a boxed int is taken as is, a string is parsed
                // with the invariant culture, and anything else goes through Convert.ToInt32.
                if (value is int i)
                    val = i;
                else if (value is string s)
                {
                    try
                    {
                        val = int.Parse(s, CultureInfo.InvariantCulture);
                    }
                    catch (Exception e)
                    {
                        Tracer.WriteException(e, true);
                        throw new ArgumentException(Resources.ArgumentException_CouldNotParseValueAsAnInteger,
                            Resources.ArgumentException_CouldNotParseValueAsAnInteger);
                    }
                }
                else
                {
                    try
                    {
                        // A double 3.7 becomes 4 here, while a long beyond the int range fails and
                        // is reported as an ArgumentException.
                        val = Convert.ToInt32(value, CultureInfo.InvariantCulture);
                    }
                    catch (System.Exception e)
                    {
                        Tracer.WriteException(e, true);
                        throw new ArgumentException($"Could not convert the {value?.GetType().Name} value into an integer",
                            Resources.ArgumentException_CouldNotParseValueAsAnInteger);
                    }
                }
                // The range check runs only after conversion succeeded, so bad types and bad
                // numbers raise different exceptions.
                if (limits.Excludes(val)) 
                    throw new ArgumentOutOfRangeException(nameof(Value), Resources.ArgumentOutOfRangeException_TheProvidedValueIsNotWithinTheRangeOfTheOption);
                // Assigning the number already stored does nothing: no control refresh and no
                // OnChanged.
                if (this.value != val)
                {
                    this.value = val;
                    // The guard is needed because UpdateControl throws while no control exists.
                    if (Control is not null)
                        UpdateControl();
                    OnChanged();
                }
            }
        }

        /// <summary>
        /// Hides the base Control so this class reads and writes its own control field.
        /// </summary>
        protected new Control? Control { get => control; set { control = value; } }

        /// <summary>
        /// Creates a textbox as the control, subscribed to the LostFocus event.
        /// </summary>
        public override Control CreateControl()
        {
            Control = new TextBox() { };
            ((TextBox)Control).LostFocus += ControlLostFocus;
            UpdateControl();
            return Control;
        }

        public override void UpdateControl()
        {
            // Calling this before CreateControl is an error.
            if (Control is null)
                throw new ArgumentNullException(nameof(Control));
            ((TextBox)Control).Text = value.ToString(CultureInfo.CurrentCulture);
        }

        protected override void OnEnabledChanged()
        {
            // Mirrors the option's enabled state onto the text box when one exists.
            if (Control is not null)
                Control.Enabled = Enabled;
            base.OnEnabledChanged();    // let the rest to be done
        }

        private void ControlLostFocus(object? _, EventArgs e)
        {
            string? s = Control?.Text;
            // Parses with the current culture, matching how UpdateControl formats the number.
            if (int.TryParse(s, out int val))
            {
                if (value != val)
                {
                    if (limits.Excludes(val))
                    {
                        System.Text.StringBuilder sb = new System.Text.StringBuilder();
                        sb.Append(Resources.MessagePart_TheValue);
                        sb.Append(": ");
                        sb.Append(val);
                        sb.Append(Environment.NewLine);
                        sb.Append(Resources.MessagePart_ValueNotWithingRange);
                        sb.Append(Environment.NewLine);
                        sb.Append(limits);
                        sb.Append(Environment.NewLine);
                        MessageBox.Show(sb.ToString(), Name);
                        // With limits 0 to 255, typing 300 shows the message and stores 255;
                        // typing -5 stores 0.
                        if (val > limits.High)
                            val = limits.High;
                        else if (val < limits.Low)
                            val = limits.Low;
                    }
                    // The old and new numbers are traced in invariant form before the field is
                    // overwritten.
                    TraceValueChangedByUI(value.ToString(CultureInfo.InvariantCulture), val.ToString(CultureInfo.InvariantCulture));
                    // Writes the field directly, since parsing and range handling are already done
                    // here.
                    this.value = val;
                    OnChanged();
                }
            }
            else
            {
                MessageBox.Show(Resources.MessagePart_CouldNotParse + " \"" + Control?.Text + "\"." + Environment.NewLine
                    + Resources.MessagePart_SettingToPrevious, Name);
            }
            // Rewriting the text from the stored value makes an unparsable entry revert to the
            // previous number and a clamped entry show the clamped number.
            UpdateControl();
        }
    }
}
