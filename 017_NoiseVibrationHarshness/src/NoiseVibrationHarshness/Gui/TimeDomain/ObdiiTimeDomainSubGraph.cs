/*
 * A chart control for one OBD-II custom PID that lets the user rescale the first channel's Y range
 * by dragging vertically over the strip left of the plot area. A mouse-down inside that strip
 * takes a snapshot of the current range and the press point and captures the mouse. Each
 * mouse-move and the final mouse-up turn the vertical drag distance into a new range, clamp it
 * against limits computed from the PID's value span, and raise UserAdjustedYScale when the applied
 * range changes.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Threading;
using System.Windows.Forms;
using BrivaVik.Ranges;

namespace NoiseVibrationHarshness.Gui.TimeDomain
{
    public class ObdiiTimeDomainSubGraph : BrivaVik.Controls.SignalViewGearChange, NoiseVibrationHarshness.Interfaces.IObdiiBasedGraph
    {
        /// <summary>
        /// Press location while a Y-axis drag is in progress, and null otherwise; every mouse
        /// handler treats a non-null value as "dragging".
        /// </summary>
        private Point? mMouseDownPoint;
        /// <summary>
        /// Y range at the moment of the press; all pixel-to-value conversions during a drag use
        /// this fixed baseline, not the range being changed.
        /// </summary>
        private RangeD mMouseDownYAxisRange;
        private EventHandler mUserAdjustedYScale;

        public ObdiiTimeDomainSubGraph(Velbebex.Automotive.OBD.Commands.ObdiiCustom pid)
        {
            ObdiiCustomPid = pid;

            DetermineMaximumAndMinimumRanges();
            Index = 4 + pid.Pid;
        }

        /// <summary>
        /// Add and remove use a compare-and-swap loop: if another thread replaced the delegate
        /// between the read and the swap, CompareExchange returns a different reference and the
        /// combine is retried on the new value.
        /// </summary>
        public event EventHandler UserAdjustedYScale
        {
            add
            {
                EventHandler r;
                EventHandler a = mUserAdjustedYScale;
                do
                {
                    r = a;
                    var c = (EventHandler)Delegate.Combine(r, value);
                    a = Interlocked.CompareExchange(ref mUserAdjustedYScale, c, r);
                } while (!ReferenceEquals(a, r));
            }
            remove
            {
                EventHandler r;
                EventHandler a = mUserAdjustedYScale;
                do
                {
                    r = a;
                    var c = (EventHandler)Delegate.Remove(r, value);
                    a = Interlocked.CompareExchange(ref mUserAdjustedYScale, c, r);
                } while (!ReferenceEquals(a, r));
            }
        }

        [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
        public Velbebex.Automotive.OBD.Commands.ObdiiCustom ObdiiCustomPid { get; private set; }

        [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
        public int Index { get; private set; }

        /// <summary>
        /// Spans from the control's left edge to the left edge of the channel area, starting at the
        /// channel area's top.
        /// </summary>
        public Rectangle YAxisRectangle
        {
            get
            {
                return new Rectangle(0, base.channelRectangle.Top, base.channelRectangle.Left, base.channelRectangle.Bottom);
            }
        }

        [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
        public RangeD MaximumRange { get; private set; }

        [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
        public RangeD MinimumRange { get; private set; }

        /// <summary>
        /// The padding b is 5% of the PID's span, rounded; for a span of 100, b is 5. MaximumRange
        /// widens the span by b on both ends. MinimumRange is the smallest range a drag may shrink
        /// to.
        /// </summary>
        public void DetermineMaximumAndMinimumRanges()
        {
            double b = default;
            var r = new RangeD(ObdiiCustomPid.MinValue, ObdiiCustomPid.MaxValue);

            b = Math.Round(r.Length * 0.05);

            MaximumRange = new RangeD(ObdiiCustomPid.MinValue - b, ObdiiCustomPid.MaxValue + b);

            // A span starting at zero keeps a small band of -b to b around zero, e.g. -13 to 13
            // for 0 to 255.
            if (r.Low == 0)
            {
                MinimumRange = new RangeD(r.Low - b, b);
                return;
            }

            // Otherwise both ends are scaled to 75%, e.g. 20 to 120 gives 15 to 90.
            MinimumRange = new RangeD(Math.Round(r.Low * 0.75), Math.Round(r.High * 0.75));
        }

        public RangeD GetFirstChannelRange()
        {
            if (base.Channel.Count <= 0)
            {
                return null;
            }

            return new RangeD(base.Channel[0].RangeY);
        }

        /// <summary>
        /// The range is replaced whole, never trimmed per end, and the minimum check runs last, so
        /// it overrides the maximum replacement. Returns the range actually applied, or null when
        /// there is no channel.
        /// </summary>
        public RangeD SetFirstChannelRange(RangeD range)
        {
            if (base.Channel.Count <= 0)
            {
                return null;
            }

            if (range.Low < MaximumRange.Low || range.High > MaximumRange.High)
            {
                range = new RangeD(MaximumRange);
            }

            if (range.Low > MinimumRange.Low || range.High < MinimumRange.High)
            {
                range = new RangeD(MinimumRange);
            }

            base.Channel[0].RangeY = range;

            return range;
        }

        protected override void OnMouseDown(MouseEventArgs args)
        {
            bool b = default;
            Point z = default;

            base.OnMouseDown(args);

            var r = YAxisRectangle;

            z = args.Location;

            b = r.Contains(z);

            if (b && TryGetFirstChannelRange(out var k) == true)
            {
                // The clone is the baseline for the whole drag.
                mMouseDownYAxisRange = k.Clone();

                mMouseDownPoint = z;

                Capture = true;
            }

            // Passing HasValue rather than b keeps the drag cursor if a drag was already active.
            AdjustCursor(mMouseDownPoint.HasValue, b);
        }

        protected override void OnMouseUp(MouseEventArgs args)
        {
            Rectangle r = default;

            base.OnMouseUp(args);

            // Applies the range at the release point before clearing the drag state.
            if (mMouseDownPoint != null)
            {
                UpdateCursor(args.Location);

                Capture = false;

                mMouseDownPoint = null;
            }

            r = YAxisRectangle;

            AdjustCursor(false, r.Contains(args.Location));
        }

        protected override void OnMouseMove(MouseEventArgs args)
        {
            base.OnMouseMove(args);

            var b = mMouseDownPoint.HasValue;

            if (b == true)
            {
                UpdateCursor(args.Location);
            }

            AdjustCursor(b, YAxisRectangle.Contains(args.Location));
        }

        protected virtual void OnUserAdjustedYScale()
        {
            var r = mUserAdjustedYScale;

            if (r == null)
            {
                return;
            }

            r.Invoke(this, EventArgs.Empty);
        }

        /// <summary>
        /// Maps a pixel row to a value in the snapshot range, counting up from the channel bottom.
        /// For range 0 to 100, height 200 and bottom 250, y 150 gives 0.5 × 100 + 0 = 50.
        /// </summary>
        private double ConvertToYAxisRange(int y)
        {
            var r = mMouseDownYAxisRange;

            double a = r.Length / base.channelRectangle.Height;

            int z = base.channelRectangle.Bottom - y;

            return a * z + r.Low;
        }

        /// <summary>
        /// Over the axis strip, a drag shows the open hand and hovering shows the vertical resize
        /// cursor; elsewhere the default cursor is used, even mid-drag.
        /// </summary>
        private void AdjustCursor(bool g, bool b)
        {
            if (b == true)
            {
                if (g == true)
                {
                    Cursor = Velbebex.Windows.Forms.Cursors.VelbebexCursors.HandOpen;

                    return;
                }

                Cursor = Cursors.SizeNS;

                return;
            }

            Cursor = Cursors.Default;
        }

        /// <summary>
        /// Recomputes the Y range from the drag; when not dragging or with no channel it does
        /// nothing.
        /// </summary>
        private void UpdateCursor(Point z)
        {
            var g = mMouseDownPoint;

            if (Channel.Count <= 0 || g.HasValue == false)
            {
                return;
            }

            double x, e, k, c;

            var f = g.Value;

            x = ConvertToYAxisRange(f.Y);
            e = ConvertToYAxisRange(z.Y);

            // With a non-negative press value, dragging down makes k positive and widens the
            // range. Using the example above, moving from y 150 to 170 gives k = 50 − 40 = 10. A
            // negative press value reverses the direction.
            if (x < 0)
            {
                k = e - x;
            }
            else
            {
                k = x - e;
            }


            // PIDs whose minimum is zero keep the low end pinned; otherwise the low end never goes
            // above 0.
            double a = ObdiiCustomPid.MinValue == 0 ? MinimumRange.Low : Math.Min(0, mMouseDownYAxisRange.Low - k);
            // High never goes below 0; in the example it becomes 100 + 10 = 110.
            double j = Math.Max(0, mMouseDownYAxisRange.High + k);

            RangeD y;
            y = new RangeD(
                        a,
                        j
                        );

            var w = GetFirstChannelRange();
            var r = SetFirstChannelRange(y);

            if (r != null)
            {
                // The event fires only when the clamped range differs from the one before this
                // move.
                if (w == null || w.Low != r.Low || w.High != r.High)
                {
                    OnUserAdjustedYScale();
                }
            }
        }

        /// <summary>
        /// On failure, a is a fresh RangeD rather than null, so callers may read it either way.
        /// </summary>
        private bool TryGetFirstChannelRange(out RangeD a)
        {
            var r = new RangeD();

            a = r;

            if (Channel.Count <= 0)
            {
                return false;
            }

            var t = base.Channel[0];

            a = t.RangeY;

            return true;
        }
    }
}
