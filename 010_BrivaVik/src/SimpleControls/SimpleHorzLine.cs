/*
 * Draws a single horizontal line with a configurable pen across the client area, centered
 * vertically, and reports a preferred height based on the pen's width. Setting Pen asks the parent
 * to re-layout this control and repaints it.
 */
using System.Drawing;
using System.Windows.Forms;

namespace SimpleControls
{
    public class SimpleHorzLine : SimpleControl
    {
        /// <summary>
        /// Defaults to the shared black system pen.
        /// </summary>
        protected Pen pen = Pens.Black;

        public Pen Pen
        {
            get => pen;
            set
            {
                pen = value;
                if (Parent != null)
                {
                    Parent.InvalidateLayout(this);
                }
                Invalidate();
            }
        }

        /// <summary>
        /// The pen width is rounded, so a width of 1 with the default padding of 1 gives 1 + 2 = 3.
        /// </summary>
        protected override int PreferredClientHeight => (int)System.Math.Round(pen.Width) + Padding.Vertical;
        protected override int PreferredClientWidth => Padding.Horizontal;

        /// <summary>
        /// Goes through the protected base constructor, so the line starts with no parent and empty
        /// bounds.
        /// </summary>
        public SimpleHorzLine()
        {
        }

        public SimpleHorzLine(Pen pen)
            : this()
        {
            this.pen = pen;
        }

        protected override void OnPaint(PaintEventArgs args)
        {
            var r = ClientRectangle;
            int x1, x2, y;

            r = ClientRectangle;

            x1 = r.Left + Padding.Left;
            x2 = r.Right - Padding.Right;
            // For example, a client top of 22, height 10 and padding 1 give y = 22 + 1 + 8/2 = 27.
            y = r.Top + Padding.Top + (r.Height - Padding.Vertical) / 2;
            {
                args.Graphics.DrawLine(pen, x1, y, x2, y);
            }
        }

    }
}
