using System;
using System.ComponentModel;
using System.Globalization;
using System.Linq;
using System.Windows.Forms;
using System.Text.RegularExpressions;
#pragma warning disable CA1416 // Validate platform compatibility
namespace MelnoZa.Common.Controls
{
    public partial class NumericalUpDownAutomotiveUnit : NumericUpDown
    {
        /// <summary>
        /// Values are shown as UnitCC until the DisplayUnit setter assigns another unit.
        /// </summary>
        private Velbebex.Automotive.AutomotiveUnits.AutoUnit mui_displayUnit = new Velbebex.Automotive.AutomotiveUnits.UnitCC();
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)] // Needed to get Visual Studio design to use this property
        public Velbebex.Automotive.AutomotiveUnits.AutoUnit DisplayUnit
        {
            set
            {
                mui_displayUnit = value; // This is set by the customer
            }
        }

        // When UpDown values are pressed
        public override void UpButton()
        {
            base.UpButton();
            // Text is written from the unit's ToString, because UpdateEditText below no longer
            // formats it.
            mui_displayUnit.Value = Convert.ToDouble(Value); // Set the Value on the AutoUnit version of it
            this.Text = mui_displayUnit.ToString(); // Set the Value in the textbox in the displayed unit
        }

        // When UpDown values are pressed
        public override void DownButton()
        {
            base.DownButton();
            mui_displayUnit.Value = Convert.ToDouble(Value); // Set the Value on the AutoUnit version of it
            this.Text = mui_displayUnit.ToString(); // Set the Value in the textbox in the displayed unit
        }

        // Stop updates from value to text
        protected override void UpdateEditText()
        {
        }


        // When control looses focus... i.e. typed in text, or clik off
        protected override void OnLostFocus(EventArgs e)
        {
            base.OnLostFocus(e);
            // The unit suffix is stripped so the remaining text can parse as a number in the
            // current culture.
            var noUnitsText = this.Text.Replace(mui_displayUnit.Unit, String.Empty);  // Remove the unit

            bool fail = false;
            decimal value = 0;
            try
            {
                value = Convert.ToDecimal(noUnitsText, System.Globalization.CultureInfo.CurrentCulture); // Convert to decimal from number using the user specific Culture
            }
            catch (OverflowException)
            {
                fail = true;
            }
            catch (FormatException)
            {
                fail = true;
            }

            // Text that cannot be parsed, or that falls outside Minimum..Maximum, leaves Value
            // unchanged. It is ignored rather than clamped.
            if (!fail) // Only do this if the conversion didn't fail
            {
                // Only do this if the value is inside the limits of the Numerical Up Down Control
                if (value >= this.Minimum && value <= this.Maximum)
                {
                    Value = value;
                }
            }
        }


        protected override void OnValueChanged(EventArgs e)
        {
            base.OnValueChanged(e);
            mui_displayUnit.Value = Convert.ToDouble(Value); // Set the Value on the AutoUnit version of it
            this.Text = mui_displayUnit.ToString(); // Set the Value in the textbox in the displayed unit
        }

        protected override void OnKeyPress(KeyPressEventArgs e)
        {
            base.OnKeyPress(e);
            // Enter updates only the unit's value, not Value. If the text does not parse, the
            // previous unit value is redisplayed.
            if (e.KeyChar == (char)13) // 13 is the ASCII character code for enter 
            {
                if (double.TryParse(this.Text.Replace(mui_displayUnit.Unit, string.Empty), NumberStyles.Float | NumberStyles.AllowThousands, System.Globalization.CultureInfo.CurrentCulture, out double typedValue))
                {
                    mui_displayUnit.Value = typedValue;
                }
                this.Text = mui_displayUnit.Value.ToString(System.Globalization.CultureInfo.CurrentCulture); // Return to the value as a string
                this.Text = mui_displayUnit.ToString(); // Set the Value in the textbox in the displayed unit    
            }
        }

        private static Regex Format() => new("[^0-9]"); // [GeneratedRegex] is .NET 7+
    }
}
