using System.Windows.Forms;
using System.Drawing;

namespace BrivaVik.Controls
{
    /// <summary>
    /// Event argumets for UserPaint mouse mode.
    /// </summary>
    public class MouseModeUserPaintEventArgs : PaintEventArgs
    {
        /// <summary>
        /// Screen points are relative to the channel rectangle's top-left corner, because the
        /// buffer handed out is only as large as the channel area.
        /// </summary>
        private Point mouseDownScreen;
        /// <summary>
        /// Point where mouse was pressed down.
        /// </summary>
        public Point MouseDownScreen { get { return mouseDownScreen; } }
        private Point mouseMoveScreen;
        /// <summary>
        /// Point where mouse is now.
        /// </summary>
        public Point MouseMoveScreen { get { return mouseMoveScreen; } }
        /// <summary>
        /// Signal points use channel 0's Y range. The current point is clamped into the channel
        /// rectangle before conversion; the press point already lay inside it when the drag began.
        /// </summary>
        private PointD mouseDownSignal;
        public PointD MouseDownSignal { get { return mouseDownSignal; } }
        private PointD mouseMoveSignal;
        public PointD MouseMoveSignal { get { return mouseMoveSignal; } }

        /// <summary>
        /// Constructs UserPaint event argumetn consisting of Graphics , canvas rectabgle and 
        /// mouse points in signal and screen coordinates.
        /// </summary>
        /// <param name="graphics">Graphics object for drawing.</param>
        /// <param name="clipRect">The canvas rectangle.</param>
        /// <param name="mouseDownScreen">Mouse down screen coordinates.</param>
        /// <param name="mouseMoveScreen">Current mouse scerrn coordinates.</param>
        /// <param name="mouseDownSignal">Mouse down signal coordinates.</param>
        /// <param name="mouseMoveSignal">Current mouse signal coordinates.</param>
        public MouseModeUserPaintEventArgs(Graphics graphics, Rectangle clipRect, Point mouseDownScreen, Point mouseMoveScreen, PointD mouseDownSignal, PointD mouseMoveSignal)
            : base(graphics, clipRect)
        {
            this.mouseDownScreen = mouseDownScreen;
            this.mouseMoveScreen = mouseMoveScreen;
            this.mouseDownSignal = mouseDownSignal;
            this.mouseMoveSignal = mouseMoveSignal;
        }
    }
}
