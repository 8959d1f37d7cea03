using System.ComponentModel;
using System.Windows.Forms;

namespace MelnoZa.Common.Controls
{
    public class GroupBoxDoubleBuffered : GroupBox
    {
        /// <summary>
        /// Constructor for groupbox with double buffer enabled
        /// </summary>
        public GroupBoxDoubleBuffered()
        {
            this.SetStyle(ControlStyles.OptimizedDoubleBuffer, true);
        }

        /// <summary>
        /// Constructor for groupbox with double buffer enabled
        /// </summary>
        public GroupBoxDoubleBuffered(IContainer container) : base()
        {
            // Adding to the container lets it dispose this group box along with its other
            // components. A null container throws here.
            container.Add(this);
            this.SetStyle(ControlStyles.OptimizedDoubleBuffer, true);
        }
    }
}
