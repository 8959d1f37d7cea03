/*
 * Holds a display axis's value range, unit and auto-scale flag, and raises AutoScaleNow when
 * auto-scaling is switched on so listeners can refit the view.
 */
using System;
using BrivaVik.Ranges;
using BrivaVik.Units;

namespace BrivaVik
{
    public class ViewAxis
    {
        protected bool autoScale;
        protected RangeD range;
        protected Unit unit;

        /// <summary>
        /// Defaults to the range 0 to 2 in SI units, with auto-scaling off.
        /// </summary>
        public ViewAxis()
        {
            range = new RangeD(0, 2);
            unit = new SIUnit();
        }

        public ViewAxis(RangeD range, Unit unit)
        {
            this.range = range;
            this.unit = unit;
        }
        public ViewAxis(double low, double high, Unit unit)
        {
            this.range = new RangeD(low, high);
            this.unit = unit;
        }

        /// <summary>
        /// Range and unit are cloned, so changing them on the copy leaves the source alone; the
        /// auto-scale flag and event subscribers are not copied.
        /// </summary>
        public ViewAxis(ViewAxis sa)
        {
            range = sa.range.Clone();
            unit = sa.unit.Clone();
        }

        public bool AutoScale
        {
            get
            {
                return this.autoScale;
            }
            set
            {
                // Only a change from false to true raises the event; setting true again does
                // nothing.
                if (this.autoScale != value)
                {
                    this.autoScale = value;
                    if (this.autoScale)
                    {
                        this.OnAutoScaleNow(this, new EventArgs());
                    }
                }
            }
        }

        public RangeD Range
        {
            get { return range; }
            set { range = value; }
        }

        public Unit Unit
        {
            get { return unit; }
            set { unit = value; }
        }

        private EventHandler autoScaleNow;
        /// <summary>
        /// Event to be fired when auto scale should display the entire signal
        /// </summary>
        public event EventHandler AutoScaleNow
        {
            add
            {
                EventHandler eh, eh2;
                eh = autoScaleNow;
                do
                {
                    eh2 = eh;
                    // Retries until no other thread replaced the handler between the read and the
                    // swap, so concurrent subscriptions are not lost.
                    eh = System.Threading.Interlocked.CompareExchange<EventHandler>(ref autoScaleNow, eh2 + value, eh);
                }
                while (eh != eh2);
            }
            remove
            {
                EventHandler eh, eh2;
                eh = autoScaleNow;
                do
                {
                    eh2 = eh;
                    eh = System.Threading.Interlocked.CompareExchange<EventHandler>(ref autoScaleNow, eh2 - value, eh);
                }
                while (eh != eh2);
            }
        }

        protected virtual void OnAutoScaleNow(object sender, EventArgs args)
        {
            // Exceptions thrown by handlers are swallowed, so a failing listener never surfaces
            // through the AutoScale setter.
            try
            {
                if (autoScaleNow != null)
                {
                    autoScaleNow(this, args);
                }
            }
            catch (Exception) { }
        }

        /// <summary>
        /// Built through the copy constructor, so the clone starts with auto-scaling off and no
        /// listeners.
        /// </summary>
        public ViewAxis Clone()
        {
            return new ViewAxis(this);
        }
    }
}
