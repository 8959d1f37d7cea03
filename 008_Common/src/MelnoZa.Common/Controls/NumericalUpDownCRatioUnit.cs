using Velbebex.Automotive.AutomotiveUnits;
using System;
using System.ComponentModel;
using System.Windows.Forms;
using System.Drawing.Design;
using System.ComponentModel.Design;
using System.Drawing.Imaging;
using System.Windows;
using System.Globalization;
using System.Text.RegularExpressions;

namespace MelnoZa.Common.Controls
{
    /// <summary>
    /// Implements a Compression ratio NumericalUpDown, with support for unit/display units and autoincrement a
    /// capability to save the value immediately to the desired display unit.
    /// </summary>
    public partial class NumericalUpDownCRatioUnit : NumericUpDown
    {
        /// <summary>
        /// Sets the unit used to display the value.
        /// </summary>   
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
        public AutoUnit DisplayUnit
        {
            set
            {
                // Replaces the default UnitCR used for display.
                _DisplayUnit = value;
            }
        }

        /// <summary>
        /// Sets the descriped unit as setting base unit value.
        /// </summary>        
        private AutoUnit _DisplayUnit = new UnitCR();

        /// <summary>
        /// Overrides the _Value.
        /// </summary>

        public override void UpButton()
        {
            base.UpButton();
            
            _DisplayUnit.Value = Convert.ToDouble(this.Value);

            this.Text = _DisplayUnit.ToString(); //The custom string value is the output to the user           

        }
        /// <summary>
        /// Overrides the _Value.
        /// </summary>
        public override void DownButton()
        {
            base.DownButton();

            this.Text =  _DisplayUnit.ToString();

            _DisplayUnit.Value = Convert.ToDouble(this.Value);
        }

        #region Formatter
        /// <summary>
        /// Overrides the standard format. In this case it won't format the text anyway.
        /// </summary>
        protected override void UpdateEditText()
        {
        }
        /// <summary>
        /// Value Changed. 
        /// </summary>
        /// <param name="e"></param>
        protected override void OnValueChanged(EventArgs e)
        {
            base.OnValueChanged(e);
            
            _DisplayUnit.Value = Convert.ToDouble(this.Value);

            this.Text = _DisplayUnit.ToString();
        }
        /// <summary>
        /// Removes a ':' followed by one digit, e.g. "10:1" becomes "10".
        /// </summary>
        private static Regex RevCaseDivisorRegex() => new("[:][0-9]"); // [GeneratedRegex] is .NET 7+
        /// <summary>
        /// Key press.
        /// </summary>
        protected override void OnKeyPress(KeyPressEventArgs e)
        {

            base.OnKeyPress(e);

            /*****************************************************/
            //This checks the unit 
            if (e.KeyChar == ':' && double.TryParse(RevCaseDivisorRegex().Replace(this.Text, String.Empty), NumberStyles.Float | NumberStyles.AllowThousands, CultureInfo.CurrentCulture, out double parsed))
            {
                _DisplayUnit.Value = parsed;

                this.Text = _DisplayUnit.Value.ToString(CultureInfo.CurrentCulture);

                Text = _DisplayUnit.ToString();

            }
        }

        #endregion

    }
}
