using System;
using System.Drawing;
using System.Windows.Forms;

namespace MelnoZa.Common.Controls
{
    /// <summary>
    /// A drop-down that shows one control (a channel information list, the compensation values) beside another
    /// control, at the size that control takes as it fills itself; the constructor's second argument is kept as Resizable.
    /// </summary>
    public class Popup : ToolStripDropDown
    {
        private readonly Control content;
        private readonly bool resizable;

        public Popup(Control content, bool resizable)
        {
            this.content = content ?? throw new ArgumentNullException(nameof(content));
            this.resizable = resizable;
            AutoSize = false;
            DoubleBuffered = true;
            ResizeRedraw = true;
            Padding = Margin = Padding.Empty;
            var host = new ToolStripControlHost(content) { AutoSize = false, Padding = Padding.Empty, Margin = Padding.Empty };
            Items.Add(host);
            Size = content.Size;
            content.SizeChanged += (sender, e) => Size = content.Size;
            content.Disposed += (sender, e) => Close();
        }

        public Control Content => content;

        public bool Resizable => resizable;

        protected override void OnSizeChanged(EventArgs e)
        {
            base.OnSizeChanged(e);
            if (Items.Count > 0)
            {
                Items[0].Size = Size;
                content.Location = Point.Empty;
            }
        }

        /// <summary>Shows the popup below <paramref name="control"/>.</summary>
        public void Show(Control control)
        {
            if (control == null)
            {
                throw new ArgumentNullException(nameof(control));
            }

            Show(control, new Rectangle(Point.Empty, control.Size));
        }

        /// <summary>Shows the popup below the area <paramref name="area"/> of <paramref name="control"/>.</summary>
        public void Show(Control control, Rectangle area)
        {
            Show(control, new Point(area.Left, area.Bottom), ToolStripDropDownDirection.BelowRight);
        }

        /// <summary>Shows the popup at (<paramref name="x"/>, <paramref name="y"/>) of <paramref name="control"/>, opening towards <paramref name="direction"/>.</summary>
        public void Show(Control control, int x, int y, ToolStripDropDownDirection direction)
        {
            Show(control, new Point(x, y), direction);
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && !content.IsDisposed)
            {
                content.Dispose();
            }

            base.Dispose(disposing);
        }
    }
}
