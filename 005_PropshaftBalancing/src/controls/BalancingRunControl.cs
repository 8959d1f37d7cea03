/*
 * Draws a vertical RPM gauge for a balancing run: a bar whose height and colour show where the
 * current RPM sits relative to a band around the desired RPM, a narrow column filled to the
 * completion percentage, labels for the two band limits, and sensor status messages. The public
 * properties only store values, and DesiredRPM and DesiredRPMRange also recompute the band limits
 * through UpdateRPM. Drawing happens in OnPaint, which calls the Draw helpers in a fixed
 * back-to-front order. OnResize runs CreateBackGroundDisplay, which sizes the gauge rectangle and
 * limit lines that those helpers read. A two-second timer invalidates the control, and each full
 * paint swaps the brush used for failure text between red and yellow, so failures flash.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Globalization;
using System.Text;
using System.Threading;
using System.Windows.Forms;
using MelnoZa.Common.Properties;
using Velbebex.Common;

namespace PropshaftBalancing.Controls
{
    /// <summary>
    /// Control that displays the progress of a balancing run.
    /// </summary>
    public class BalancingRunControl : Control, INotifyPropertyChanged
    {
        #region Member Variables

        /// <summary>
        /// Each brush, the pen and the font are created once per instance and released in Dispose.
        /// </summary>
        private readonly SolidBrush brush_Red = new SolidBrush(Color.Red);

        private readonly SolidBrush brush_Black = new SolidBrush(Color.Black);

        private readonly SolidBrush brush_Yellow = new SolidBrush(Color.Yellow);

        /// <summary>
        /// Built from brush_Black in the constructor and used for the limit lines and both
        /// outlines.
        /// </summary>
        private readonly Pen pen_Black;

        /// <summary>
        /// An 8 pixel bold font, so the text size does not follow the screen DPI.
        /// </summary>
        private readonly Font font;

        /// <summary>
        /// A Windows Forms timer, so its Tick handler runs on the UI thread and can call Invalidate
        /// directly.
        /// </summary>
        private readonly System.Windows.Forms.Timer timer;

        /// <summary>
        /// The gauge area, set by CreateBackGroundDisplay. It also gives the top and height of the
        /// percentage column.
        /// </summary>
        private Rectangle rectangle_BackGround;

        /// <summary>
        /// Two points spanning the gauge 1% below its top. This is where the in-band bar reaches
        /// the upper limit. The array is empty until CreateBackGroundDisplay runs.
        /// </summary>
        private PointF[] points_DesiredArea = Array.Empty<PointF>();

        /// <summary>
        /// Two points spanning the gauge 34% below its top. This is where the in-band bar starts at
        /// the lower limit. The array is empty until CreateBackGroundDisplay runs.
        /// </summary>
        private PointF[] points_ToleranceArea = Array.Empty<PointF>();

        /// <summary>
        /// Only ever refers to brush_Red or brush_Yellow, so it is never disposed on its own.
        /// </summary>
        private SolidBrush brush_Normal;

        /// <summary>
        /// Set to DesiredRPM plus half of DesiredRPMRange by UpdateRPM.
        /// </summary>
        private double FupperDesiredLimit;

        /// <summary>
        /// Set to DesiredRPM minus half of DesiredRPMRange by UpdateRPM.
        /// </summary>
        private double FlowerDesiredLimit;

        /// <summary>
        /// Stops a second Dispose call from disposing the drawing objects again.
        /// </summary>
        private bool disposed;

        /// <summary>
        /// Backing delegate for PropertyChanged. The accessors swap it with Interlocked operations.
        /// </summary>
        private PropertyChangedEventHandler? propertyChangedHandler;

        private int percentageComplete;

        private int currentRPM;

        private int desiredRPM = 50000;

        private int desiredRPMRange = 150;

        private bool strobeSignalValid;

        private bool requiresStrobe;

        private bool vibrationSignalValid;

        private BorderStyle borderStyle = BorderStyle.FixedSingle;

        #endregion

        #region Static Variables

        /// <summary>
        /// Resource strings loaded once by the static constructor and used as composite format
        /// strings with one argument.
        /// </summary>
        private static readonly string ComplexOrder;

        private static readonly string ComplexRPM;

        private static readonly string ComplexToComplete;

        #endregion

        #region Constructor

        /// <summary>
        /// Initializes a new instance of the <see cref="BalancingRunControl"/> class.
        /// </summary>
        public BalancingRunControl()
        {
            // The pen shares brush_Black's colour. The brush itself is still disposed separately.
            this.pen_Black = new Pen(this.brush_Black);
            // Failure text starts in red. The first paint switches it to yellow.
            this.brush_Normal = this.brush_Red;

            // The family is disposed as soon as the font has been built from it.
            using (FontFamily fontFamily = new("Verdana"))
            {
                this.font = new Font(fontFamily, 8F, FontStyle.Bold, GraphicsUnit.Pixel);
            }

            // Every 2000 ms the tick invalidates the control. This repaints the gauge and toggles
            // the flashing brush.
            this.timer = new System.Windows.Forms.Timer() { Interval = 2000 };
            this.timer.Tick += this.OnTimerExpire;
            // An RPM of 1 starts the gauge far below the band, so the bar begins almost empty and
            // red.
            this.CurrentRPM = 1;
            this.DesiredRPM = 50000;
            this.UpdateRPM();
            this.timer.Start();
        }

        #endregion

        #region Events

        /// <summary>
        /// Occurs when a property value changes.
        /// </summary>
        public event PropertyChangedEventHandler? PropertyChanged
        {
            // Lock-free add: the combined delegate is stored only if the field still holds the
            // value it was built from. Otherwise the loop retries with the value another thread
            // stored, so no concurrent subscription is lost.
            add
            {
                PropertyChangedEventHandler? handler = this.propertyChangedHandler;

                PropertyChangedEventHandler? assignedValue;
                PropertyChangedEventHandler? desiredValue;

                do
                {
                    assignedValue = handler;
                    desiredValue = (PropertyChangedEventHandler?)Delegate.Combine(assignedValue, value);
                    handler = Interlocked.CompareExchange(ref this.propertyChangedHandler, desiredValue, assignedValue);
                }
                while (handler != assignedValue);
            }

            // Same compare-and-swap loop as add, using Delegate.Remove. Removing a handler that is
            // not subscribed leaves the delegate unchanged and ends after one pass.
            remove
            {
                PropertyChangedEventHandler? handler = this.propertyChangedHandler;

                PropertyChangedEventHandler? assignedValue;
                PropertyChangedEventHandler? desiredValue;

                do
                {
                    assignedValue = handler;
                    desiredValue = (PropertyChangedEventHandler?)Delegate.Remove(assignedValue, value);
                    handler = Interlocked.CompareExchange(ref this.propertyChangedHandler, desiredValue, assignedValue);
                }
                while (handler != assignedValue);
            }
        }

        #endregion

        #region Public Properties

        /// <summary>
        /// Gets or sets the percentage complete.
        /// </summary>
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
        [Browsable(false)]
        public int PercentageComplete
        {
            get
            {
                return this.percentageComplete;
            }

            // Only stores the value. Nothing here requests a repaint, so the column changes at the
            // next paint, for example the timer's.
            set
            {
                this.percentageComplete = value;
            }
        }

        /// <summary>
        /// Gets or sets the current RPM.
        /// </summary>
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
        [Browsable(false)]
        public int CurrentRPM
        {
            get
            {
                return this.currentRPM;
            }

            // Only stores the value. The bar moves at the next paint and does not raise
            // PropertyChanged.
            set
            {
                this.currentRPM = value;
            }
        }

        /// <summary>
        /// Gets or sets the desired RPM.
        /// </summary>
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
        [Browsable(false)]
        public int DesiredRPM
        {
            get
            {
                return this.desiredRPM;
            }

            // Recomputes the band limits at once, so the labels and the bar use the new centre on
            // the next paint.
            set
            {
                this.desiredRPM = value;
                this.UpdateRPM();
            }
        }

        /// <summary>
        /// Gets or sets the desired RPM range.
        /// </summary>
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
        [Browsable(false)]
        public int DesiredRPMRange
        {
            get
            {
                return this.desiredRPMRange;
            }

            // The range is halved with integer division in UpdateRPM. So 151 and 150 both give a
            // half-width of 75.
            set
            {
                this.desiredRPMRange = value;
                this.UpdateRPM();
            }
        }

        /// <summary>
        /// Gets or sets a value indicating whether the strobe signal is valid.
        /// </summary>
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
        [Browsable(false)]
        public bool StrobeSignalValid
        {
            get
            {
                return this.strobeSignalValid;
            }

            set
            {
                this.strobeSignalValid = value;
            }
        }

        /// <summary>
        /// Gets or sets a value indicating whether the calibration requires a strobe signal.
        /// </summary>
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
        [Browsable(false)]
        public bool RequiresStrobe
        {
            get
            {
                return this.requiresStrobe;
            }

            // OnPaint draws the strobe message only while this is true. The vibration message is
            // drawn in every case.
            set
            {
                this.requiresStrobe = value;
            }
        }

        /// <summary>
        /// Gets or sets a value indicating whether the vibration signal is valid.
        /// </summary>
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
        [Browsable(false)]
        public bool VibrationSignalValid
        {
            get
            {
                return this.vibrationSignalValid;
            }

            set
            {
                this.vibrationSignalValid = value;
            }
        }

        /// <summary>
        /// Gets or sets the border style.
        /// </summary>
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
        public BorderStyle BorderStyle
        {
            get
            {
                return this.borderStyle;
            }

            // The border is part of the window styles read in CreateParams. So the handle must be
            // recreated before the new style shows, and then the control is repainted.
            set
            {
                this.borderStyle = value;
                this.RecreateHandle();
                this.Invalidate();
            }
        }

        /// <summary>
        /// Gets the required creation parameters when the control handle is created.
        /// </summary>
        protected override CreateParams CreateParams
        {
            // Adds one style bit to Style for FixedSingle or one bit to ExStyle for Fixed3D. Any
            // other value, such as None, leaves the base parameters unchanged.
            get
            {
                BorderStyle style = this.BorderStyle;
                CreateParams cp = base.CreateParams;
                switch (style)
                {
                    case BorderStyle.FixedSingle:
                        cp.Style |= 0x800000;
                        break;
                    case BorderStyle.Fixed3D:
                        cp.ExStyle |= 0x200;
                        break;
                    default:
                        break;
                }

                return cp;
            }
        }

        #endregion

        #region Protected Methods

        /// <summary>
        /// Releases the unmanaged resources used by the <see cref="T:System.Windows.Forms.Control"/> and its child controls and optionally releases the managed resources.
        /// </summary>
        /// <param name="disposing"><see langword="true"/> to release both managed and unmanaged resources; <see langword="false"/> to release only unmanaged resources.</param>
        protected override void Dispose(bool disposing)
        {
            // The drawing objects are freed only on the first call with disposing true.
            // base.Dispose still runs on every call.
            if (!this.disposed)
            {
                if (disposing)
                {
                    this.pen_Black?.Dispose();

                    this.font?.Dispose();

                    this.brush_Black?.Dispose();

                    this.brush_Red?.Dispose();

                    this.brush_Yellow?.Dispose();

                    // Disposing the timer stops its ticks, so no Invalidate reaches a disposed
                    // control.
                    this.timer?.Dispose();
                }

                this.disposed = true;
            }
            
            base.Dispose(disposing);
        }

        /// <summary>
        /// Creates a new Background gradient.
        /// </summary>
        protected void CreateBackGroundDisplay()
        {
            // Uses 98% of the width starting at 1%, and the height from 2% down to 6% above the
            // bottom. For a 200 pixel high control the top is 4 and the height is 184.
            float width = this.Width * 0.98f;
            float Fleft = this.Width * 0.01F;
            float Ftop = this.Height * 0.02F;
            float height = this.Height - this.Height * 0.06f - Ftop;
            PointF[] Tpoints = new PointF[2];
            // The upper-limit line lies 1% of the gauge height below its top.
            Tpoints[0] = new PointF(Fleft, height * 0.01F + Ftop);
            Tpoints[1] = new PointF(Fleft + width, height * 0.01F + Ftop);
            PointF[] Tpoints2 = new PointF[2];
            // The lower-limit line lies 34% of the gauge height below its top. This matches the
            // 66% bar length DrawTheCurrentColour uses at the lower limit.
            Tpoints2[0] = new PointF(Fleft, height * 0.34F + Ftop);
            Tpoints2[1] = new PointF(Fleft + width, height * 0.34F + Ftop);
            this.points_ToleranceArea = Tpoints2;
            this.points_DesiredArea = Tpoints;
            this.rectangle_BackGround = new((int)Math.Round(Fleft), (int)Math.Round(Ftop), (int)Math.Round(width), (int)Math.Round(height));
        }

        /// <inheritdoc />
        protected override void OnResize(EventArgs e)
        {
            // Geometry is rebuilt before the base handler and the invalidate, so the next paint
            // uses the new size.
            this.CreateBackGroundDisplay();
            base.OnResize(e);
            this.Invalidate();
        }

        /// <inheritdoc />
        protected override void OnPaint(PaintEventArgs e)
        {
            ArgumentNullException.ThrowIfNull(e);

            // Very small sizes skip all custom drawing. The gradient brushes below would otherwise
            // get rectangles that are empty or negative.
            if (this.Width < 10 || this.Height < 10)
            {
                base.OnPaint(e);
                return;
            }

            try
            {
                // Toggles between yellow and red by comparing colours, because brush_Normal always
                // holds one of the two. Any repaint toggles it, not only the timer's.
                this.brush_Normal = this.brush_Normal.Color == this.brush_Red.Color ? this.brush_Yellow : this.brush_Red;

                this.SetStyle(ControlStyles.OptimizedDoubleBuffer, true);
                // The order is back to front: background gradient, RPM bar, limit lines and
                // labels, status text, completion column, then sensor messages on top.
                e.Graphics.Clear(Color.Gray);
                this.DrawTolerance(e.Graphics);
                this.DrawTheCurrentColour(e.Graphics);
                this.DrawButtonBorder(e.Graphics);
                this.DrawStatusMessage(e.Graphics);
                this.DrawTheDisplayValues(e.Graphics);

                if (this.RequiresStrobe)
                {
                    this.DrawStrobeError(e.Graphics);
                }

                this.DrawVibrationSensorSignalError(e.Graphics);
                base.OnPaint(e);
            }
            catch (Exception ex)
            {
                // The exception is logged, then rethrown with its original stack.
                Tracer.WriteExceptionAsInfo(ex, true);
                throw;
            }
        }

        /// <summary>
        /// Raises the <see cref="PropertyChanged"/> event.
        /// </summary>
        /// <param name="propertyName">Name of the property.</param>
        protected virtual void OnPropertyChanged(string propertyName)
        {
            // The handler is read once into a local, so a concurrent remove cannot null it between
            // the check and the call.
            PropertyChangedEventHandler? eventHandler = this.propertyChangedHandler;
            if (eventHandler == null)
            {
                return;
            }

            eventHandler(this, new PropertyChangedEventArgs(propertyName));
        }

        #endregion

        #region Private Methods

        private void UpdateRPM()
        {
            // With the defaults 50000 and 150 the limits become 50075 and 49925.
            this.FupperDesiredLimit = this.DesiredRPM + this.DesiredRPMRange / 2;
            this.FlowerDesiredLimit = this.DesiredRPM - this.DesiredRPMRange / 2;
        }

        private void DrawButtonBorder(Graphics graphics)
        {
            string? Caption = null;
            string strRPM = this.GetRPM();
            // The two limit lines span the gauge width. Each label is drawn just right of its
            // line's right end, slightly above it.
            graphics.DrawLine(this.pen_Black, this.points_DesiredArea[0], this.points_DesiredArea[1]);
            graphics.DrawLine(this.pen_Black, this.points_ToleranceArea[0], this.points_ToleranceArea[1]);
            Caption = this.GetDescr();
            // The lower-limit value labels the lower line, at 34%.
            graphics.DrawString(strRPM, this.font, this.brush_Black, this.points_ToleranceArea[1].X + this.Width * 0.01f, this.points_ToleranceArea[1].Y - this.Height * 0.01f);
            // The upper-limit value labels the upper line, at 1%.
            graphics.DrawString(Caption, this.font, this.brush_Black, this.points_DesiredArea[1].X + this.Width * 0.01f, this.points_DesiredArea[1].Y - this.Height * 0.01f);
            graphics.DrawRectangle(this.pen_Black, this.rectangle_BackGround);
        }

        private void DrawTheCurrentColour(Graphics graphics)
        {
            int length = 0;
            int Top;
            double percentage;
            // Inside the band the bar runs linearly from 66% to 99% of the gauge height. With a
            // height of 200 and RPM 50000 the fraction is 75/150 = 0.5, and the length is 132 +
            // 0.5 × 66 = 165.
            if (this.CurrentRPM > this.FlowerDesiredLimit && this.CurrentRPM < this.FupperDesiredLimit)
            {
                int bottom = (int)(this.rectangle_BackGround.Height * 0.66);
                percentage = (this.CurrentRPM - this.FlowerDesiredLimit) / this.DesiredRPMRange;
                int range = (int)(this.rectangle_BackGround.Height * 0.99) - bottom;
                length = (int)(bottom + range * percentage);
            }
            else if (this.CurrentRPM < this.FlowerDesiredLimit)
            {
                // Below the band the length is 66% × (1 − ln(lower − RPM) / ln(lower)). RPM 1
                // gives a fraction near 1, so the length truncates to 0. Just under the limit the
                // difference is 1, ln(1) = 0, and the length is the full 66%.
                int A = 0;
                int B = (int)(this.rectangle_BackGround.Height * 0.66);
                double angle = B - A;
                double logFraction = Math.Log(this.FlowerDesiredLimit - this.CurrentRPM) / Math.Log(this.FlowerDesiredLimit);
                length = (int)(B - (angle * logFraction));
            }
            else if (this.CurrentRPM > this.FupperDesiredLimit)
            {
                // Above the band the bar grows from 99% by the small gap left to 100%. Each 32.25
                // RPM past the upper limit adds one gap, and Math.Min caps the length at the full
                // gauge height.
                Top = (int)(this.rectangle_BackGround.Height * 0.99);
                percentage = (this.CurrentRPM - this.FupperDesiredLimit) / 32.25;
                int height = (this.rectangle_BackGround.Height) - Top;
                length = Math.Min((int)(Top + height * percentage), this.rectangle_BackGround.Height);
            }

            // A length of 0 becomes 2 so that a thin bar always shows. This includes an RPM
            // exactly equal to either limit, which matches no branch above.
            length = length != 0 ? length : 2;

            // The bar is anchored to the gauge bottom, so a longer length moves its top upward.
            Top = this.rectangle_BackGround.Y + (this.rectangle_BackGround.Height - length);

            Rectangle rectangle = new(this.rectangle_BackGround.X, Top + 1, this.rectangle_BackGround.Width, length);

            LinearGradientBrush LGB;
            // Green only strictly inside the band. Both limits and everything outside are red.
            if (this.CurrentRPM < this.FupperDesiredLimit && this.CurrentRPM > this.FlowerDesiredLimit)
            {
                LGB = new LinearGradientBrush(rectangle, Color.Green, Color.Honeydew, LinearGradientMode.Vertical);
            }
            else
            {
                LGB = new LinearGradientBrush(rectangle, Color.DarkRed, Color.Red, LinearGradientMode.Vertical);
            }

            try
            {
                graphics.FillRectangle(LGB, rectangle);
            }
            finally
            {
                LGB?.Dispose();
            }
        }

        private void DrawStatusMessage(Graphics graphics)
        {
            int Left = (int)Math.Round(this.Width * 0.02);
            int Top = (int)Math.Round(this.Height * 0.02);
            string txt = string.Format(CultureInfo.CurrentCulture, ComplexOrder, this.CurrentRPM);
            graphics.DrawString(txt, this.font, this.brush_Black, Left, Top);
        }

        private void DrawPercentageComplete(Graphics e, Rectangle r)
        {
            // The column fill is the outline height scaled by the percentage, minus one pixel. For
            // example 50% of 184 gives 92 − 1 = 91 pixels, anchored to the bottom.
            int height = (int)Math.Round((double)(r.Height / 100f * this.PercentageComplete)) - 1;
            int top;
            Rectangle rectangle2;
            LinearGradientBrush brush;
            string text;
            int Left;
            int Top;
            top = r.Y + (r.Height - height);
            rectangle2 = new(r.X + 1, top, r.Width - 1, height);
            // The gradient covers the whole outline rather than just the fill, so the colour at
            // any height is the same whatever the percentage. Math.Max keeps its width at least 1,
            // because a zero-width rectangle is not allowed for a gradient brush.
            brush = new LinearGradientBrush(new Rectangle(r.X + 1, r.Y, Math.Max(1, r.Width - 1), r.Height), Color.Green, Color.LightGreen, LinearGradientMode.Vertical);
            try
            {
                e.FillRectangle(brush, rectangle2);
                text = string.Format(CultureInfo.CurrentCulture, ComplexToComplete, this.PercentageComplete);
                Left = (int)Math.Round(this.Width * 0.02);
                Top = (int)Math.Round(this.Height * 0.02);
                e.DrawString(text, this.font, this.brush_Black, Left, Top);
            }
            finally
            {
                brush?.Dispose();
            }
        }

        private Rectangle CreateOutLine(Graphics graphics)
        {
            // A column 4% of the width wide and 4% in from the left, with the same top and height
            // as the gauge, so it lines up with the RPM bar.
            int Width = (int)Math.Round(this.Width * 0.04);
            int Top = this.rectangle_BackGround.Y;
            int Left = (int)Math.Round(this.Width * 0.04);
            int Height = this.rectangle_BackGround.Height;
            Rectangle rect = new(Left, Top, Width, Height);
            graphics.DrawRectangle(this.pen_Black, Left, Top, Width, Height);
            return rect;
        }

        private void DrawTheDisplayValues(Graphics graphics)
        {
            // The outline is drawn first and its rectangle is passed on, so the fill is bounded by
            // the same box.
            Rectangle r = this.CreateOutLine(graphics);
            this.DrawPercentageComplete(graphics, r);
        }

        private string GetDescr()
        {
            // Labels the upper limit. The cast truncates, which is exact because the limits come
            // from integer arithmetic.
            return string.Format(CultureInfo.CurrentCulture, ComplexRPM, (int)this.FupperDesiredLimit);
        }

        private string GetRPM()
        {
            // Labels the lower limit, despite the method name.
            return string.Format(CultureInfo.CurrentCulture, ComplexRPM, (int)this.FlowerDesiredLimit);
        }

        private void DrawTolerance(Graphics graphics)
        {
            // Covers the whole client area, behind everything drawn later.
            Rectangle rectangle = new(0, 0, this.Width, this.Height);
            LinearGradientBrush br = new(rectangle, Color.Silver, Color.Gray, LinearGradientMode.Vertical);
            try
            {
                graphics.FillRectangle(br, rectangle);
            }
            finally
            {
                br.Dispose();
            }
        }

        private void DrawVibrationSensorSignalError(Graphics graphics)
        {
            Brush brush;
            string text;
            if (this.VibrationSignalValid)
            {
                text = Resources.Message_VibrationSensorSignalOk;
                brush = this.brush_Black;
            }
            else
            {
                text = Resources.Message_VibrationSensorSignalFail;
                brush = this.brush_Normal;
            }

            // The vibration message is placed one text height above the strobe line, so the two
            // messages stack without overlapping.
            SizeF size = graphics.MeasureString(text, this.font);
            graphics.DrawString(text, this.font, brush, 0f, this.Height - this.Height * 0.13f - size.Height);
        }

        private void DrawStrobeError(Graphics graphics)
        {
            Brush brush;
            string text;
            if (this.StrobeSignalValid)
            {
                // A valid signal is drawn in steady black. A failure uses the toggling brush, so
                // only failures flash.
                text = Resources.Message_OpticalSwitchOk;
                brush = this.brush_Black;
            }
            else
            {
                text = Resources.Message_OpticalSwitchFail;
                brush = this.brush_Normal;
            }

            // Baseline 13% of the height above the bottom. DrawVibrationSensorSignalError
            // positions its text relative to this same point.
            float Top = this.Height - this.Height * 0.13f;
            graphics.DrawString(text, this.font, brush, 0f, Top);
        }

        #endregion

        #region Static Constructor

        /// <summary>
        /// Initializes static members of the <see cref="BalancingRunControl"/> class.
        /// </summary>
        static BalancingRunControl()
        {
            // Read when the type is first initialised, so these strings keep the culture in effect
            // at that moment.
            ComplexOrder = (Resources.PropshaftAcceleration_RPM);
            ComplexRPM = (Resources.Caption_RPM);
            ComplexToComplete = (Resources.PropshaftAcceleration_ToComplete);
        }

        #endregion

        #region Event Handlers

        /// <summary>
        /// Only requests a repaint. All state changes, including the flash toggle, happen in
        /// OnPaint.
        /// </summary>
        private void OnTimerExpire(object? what, EventArgs whatElse)
        {
            this.Invalidate();
        }

        #endregion
    }
}
