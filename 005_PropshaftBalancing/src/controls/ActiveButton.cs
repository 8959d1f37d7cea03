using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace PropshaftBalancing.Controls
{
  
    /// <summary>
    /// Defines a button that is either active or not.
    /// </summary>
    public sealed class ActiveButton : Button
    {
        /// <summary>
        /// Gets or sets a value indicating whether the button is active.
        /// </summary>
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
        public bool Active
        {
            // The state is read back from the colour, so assigning BackColor DarkSeaGreen anywhere
            // else also makes the button active.
            get { return this.BackColor == Color.DarkSeaGreen; }
            set
            {
                this.BackColor = value ? Color.DarkSeaGreen : SystemColors.Control;
                if (value)
                    this.Focus();
            }
        }
    }
}
