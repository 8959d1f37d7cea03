namespace CylinderCompression
{
    using System.Drawing;
    using System.Windows.Forms;

    /// <summary>
    /// A drop-down that shows a control below the control it is opened from and closes when the user
    /// clicks elsewhere (Closed is raised then).
    /// </summary>
    public class Popup : ToolStripDropDown
    {
        public Popup(Control content, bool focusOnOpen)
        {
            var host = new ToolStripControlHost(content) { AutoSize = false, Margin = Padding.Empty, Padding = Padding.Empty };
            host.Size = content.Size;
            this.Padding = Padding.Empty;
            this.Items.Add(host);
            this.FocusOnOpen = focusOnOpen;
        }

        protected bool FocusOnOpen { get; }

        /// <summary>Shows the content just below <paramref name="parent"/>.</summary>
        public void Show(Control parent)
        {
            this.Show(parent, new Point(0, parent.Height));
            if (this.FocusOnOpen)
            {
                this.Items[0].Select();
            }
        }
    }
}
