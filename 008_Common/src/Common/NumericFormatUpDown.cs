using System;
using System.ComponentModel;
using System.Globalization;
using System.Linq;
using System.Text;
using System.Windows.Forms;

namespace MelnoZa.Common.Controls
{
    /// <summary>
    /// Implements a NumericUpDown control that offers the ability to generically format the number output by specifying a C# number format string.
    /// This assumes the control will be using just one style format for any changed number input.
    /// </summary>
    public class NumericFormatUpDown : NumericUpDown
    {
    /// <summary>
    /// Backing field for the Format property.
    /// </summary>
    private string? mFormat;

    /// <summary>
    /// Default value for the Format property.
    /// </summary>
    private static readonly string mDefaultFormat = ("{0}");

        /// <summary>
        /// Gets or sets a C# number format string used to format the values output by the control.
        /// </summary>
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
        public string? Format
        {
            get => mFormat;
            // A null Format makes every formatting call fall back to "{0}".
            set => mFormat = value != null ? (value) : null;
        }

        /// <summary>
        /// Increments the value by the Increment amount.  Updates the Text with the Value formatted using the Format string.
        /// </summary>
        public override void UpButton()
        {
            Text = string.Format(CultureInfo.CurrentCulture, mFormat ?? mDefaultFormat, Value + Increment);
            base.UpButton(); //updates the value
        }

        /// <summary>
        /// Request a decrement by the Increment amount.  Updates the Text with the Value formatted using the Format string.
        /// </summary>
        public override void DownButton()
        {
            Text = string.Format(CultureInfo.CurrentCulture, mFormat ?? mDefaultFormat, Value - Increment);
            base.DownButton(); //updates the value
        }

        /// <summary>
        /// Invoke the base method, then update the Text using the Format string.
        /// </summary>
        /// <param name="e"></param>
        protected override void OnValueChanged(System.EventArgs e)
        {
            // Text is formatted before the base call raises ValueChanged, so handlers already see
            // the formatted text.
            Text = string.Format(CultureInfo.CurrentCulture, mFormat ?? mDefaultFormat, Value);
            base.OnValueChanged(e); //do the value updating
        }

        /// <summary>
        /// Update the Value from the contents of the Text. 
        /// </summary>
        protected override void UpdateEditText()
        {
            // Keeps only digits and characters found in the current culture's decimal separator or
            // negative sign, so prefixes, suffixes and group separators from the format are
            // dropped. For example, "1,234.50 kg" becomes "1234.50" under en-US.
            string text = new string(this.Text.ToCharArray().Where(static (char c) => char.IsDigit(c) || CultureInfo.CurrentCulture.NumberFormat.NumberDecimalSeparator.IndexOf(c) >= 0 || CultureInfo.CurrentCulture.NumberFormat.NegativeSign.IndexOf(c) >= 0).ToArray());

            // When parsing fails, Value is left unchanged. Otherwise the value is clamped to
            // Minimum..Maximum before rounding to DecimalPlaces, so with Maximum 10, "12.345"
            // becomes 10.
            if (decimal.TryParse(text, out decimal optValue))
                Value = decimal.Round(Math.Min(Maximum, Math.Max(Minimum, optValue)), DecimalPlaces);

            // Text is always rebuilt from Value, so rejected input reverts to the last accepted
            // value.
            Text = string.Format(CultureInfo.CurrentCulture, mFormat ?? mDefaultFormat, Value);
        }
    }
}
