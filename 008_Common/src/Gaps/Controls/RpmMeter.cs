/*
 * Shows an engine speed as a number followed by its unit in a centred label. A negative speed
 * shows the error text instead. Each property setter refreshes the label at once, so any change is
 * shown straight away.
 */
using System.ComponentModel;
using System.Drawing;
using System.Globalization;
using System.Windows.Forms;

namespace MelnoZa.Common.Controls
{
    /// <summary>Shows an engine speed with its unit, or <see cref="ErrorMessage"/> while the speed is unknown (negative).</summary>
    public class RpmMeter : UserControl
    {
        private readonly Label display;
        /// <summary>
        /// Starts at -1, so a new meter shows the error text until a speed is set.
        /// </summary>
        private int rpm = -1;
        private string displayUnit = "rpm";
        private string errorMessage = "---";

        public RpmMeter()
        {
            display = new Label { Dock = DockStyle.Fill, TextAlign = ContentAlignment.MiddleCenter };
            Controls.Add(display);
            UpdateDisplay();
        }

        /// <summary>The engine speed; a negative value shows <see cref="ErrorMessage"/>.</summary>
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
        public int Rpm
        {
            get { return rpm; }
            set { rpm = value; UpdateDisplay(); }
        }

        [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
        public string DisplayUnit
        {
            get { return displayUnit; }
            set { displayUnit = value; UpdateDisplay(); }
        }

        [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
        public string ErrorMessage
        {
            get { return errorMessage; }
            set { errorMessage = value; UpdateDisplay(); }
        }

        private void UpdateDisplay()
        {
            // For example, 850 with the unit "rpm" shows "850 rpm", while -1 shows "---".
            display.Text = rpm < 0 ? errorMessage : string.Format(CultureInfo.CurrentCulture, "{0} {1}", rpm, displayUnit);
        }
    }
}
