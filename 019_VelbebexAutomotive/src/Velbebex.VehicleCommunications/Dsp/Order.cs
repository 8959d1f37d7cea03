using System;
using BrivaVik.Units;

namespace Velbebex.Automotive.DSP
{
    /// <summary>
    /// ORDER
    /// A unit of measurement for an object's rotational frequency or speed. A full rotation or revolution about an object's axis is considered to be one order. All frequency-domain vibration data collected on rotating machinery is normalized to orders, greatly simplifying the calculation and analysis of other rotation related parameters. 
    /// Harmonics: A multi of an order.
    /// Sub-Harmonics: A fraction of an order.
    /// </summary>
    public class Order : SIDerivedUnit
    {
        /// <summary>
        /// Each value keeps the base it was built with, so replacing OrderBase.Instance later does
        /// not change Orders that already exist.
        /// </summary>
        private readonly UnitBase unitBase;

        public Order(BrivaVik.Units.UnitBase unitBase, double value)
            : base(value)
        {
            this.unitBase = unitBase;
        }

        public Order(double value)
            : base(value)
        {
            // The field is still null at this point, so this always takes OrderBase.Instance as it
            // stands when the Order is constructed.
            if (unitBase == null) unitBase = OrderBase.Instance;
        }

        /// <summary>
        /// This is the copy constructor used by clone. It shares the source's unit base instead of
        /// picking up the current singleton.
        /// </summary>
        Order(Order a)
            : base(a)
        {
            unitBase = a.unitBase;
        }

        /// <summary>
        /// This builds an Order with no value argument. OrderBase.Create() uses it so the new Order
        /// carries the base that created it.
        /// </summary>
        Order(UnitBase a)
        {
            unitBase = a;
        }

        protected override UnitBase UnitBase { get { return unitBase; } }

        /// <summary>
        /// An explicit conversion from a Order into a double, returning the Value property.
        /// </summary>
        /// <param name="u">A Order object to convert to a double</param>
        /// <returns>The value of the Order.</returns>
        public static explicit operator double(Order u)
        {
            // A null Order throws NullReferenceException here.
            return u.Value;
        }

        /// <summary>
        /// An explicit conversion from a double into a Order.
        /// </summary>
        /// <param name="value">A double to convert into a Order.</param>
        /// <returns>A Order whose value has been set to the parameter.</returns>
        public static explicit operator Order(double value)
        {
            return new Order(value);
        }

        /// <summary>
        /// Adds two instances of order.
        /// </summary>
        /// <param name="t0">Augend</param>
        /// <param name="t1">Addend</param>
        /// <returns>Order with the sum of the values.</returns>
        public static Order operator +(Order t0, Order t1)
        {
            // The result goes through the double constructor, so it carries OrderBase.Instance,
            // not the base of either operand. The same applies to subtraction.
            return new Order(t0.Value + t1.Value);
        }

        /// <summary>
        /// Subtracts two instances of order.
        /// </summary>
        /// <param name="t0">Minuend</param>
        /// <param name="t1">Subtrahend</param>
        /// <returns>Order with the difference of the values.</returns>
        public static Order operator -(Order t0, Order t1)
        {
            return new Order(t0.Value - t1.Value);
        }

        /// <summary>
        /// Divides two instances of order, obtaining a dimensionless ratio.
        /// </summary>
        /// <param name="t0">Numerator</param>
        /// <param name="t1">Denominator</param>
        /// <returns>Ratio of the orders.</returns>
        public static SIUnit operator /(Order t0, Order t1)
        {
            // The result is a plain SIUnit because order divided by order has no unit. A zero
            // denominator gives infinity or NaN under IEEE double rules.
            return new SIUnit(t0.Value / t1.Value);
        }

        protected override object clone()
        {
            // The unit base is kept, so a clone of an Order built with a custom base keeps that
            // base.
            return new Order(this);
        }

        #region UnitBase

        /// <summary>
        /// UnitBase for an order.
        /// </summary>
        [Serializable]
        public class OrderBase : SIDerivedUnitBase
        {
            /// <summary>
            /// Instance for a singleton.
            /// </summary>
            private static OrderBase instance = new OrderBase();

            /// <summary>
            /// Private constructor, String is the primary name of the unit, and the remaining arguments are aliases the unit
            /// will respond to when parsing a string.
            /// </summary>
            private OrderBase()
                : base('O', "Order rotational frequency", "μs", "μsec")
            {
            }

            /// <summary>
            /// Access the Singleton instance of the one and only OrderBase object.
            /// </summary>
            public static OrderBase Instance { get { return instance; } set { instance = value; } }
            
            /// <summary>
            /// Creates a Order with the implementation of this OrderBase. Required by UnitBase.
            /// </summary>
            /// <returns>A Order.</returns>
            public override Unit Create()
            {
                // Passing this means a replaced Instance produces Orders tied to the replacement.
                return new Order(this);
            }

            /// <summary>
            /// Returns a Order with the implementation of this OrderBase with the value argument. 
            /// Required by UnitBase.
            /// </summary>
            /// <param name="value">Value to assign to the value field.</param>
            /// <returns>A Order.</returns>
            public override Unit Create(double value)
            {
                return new Order(this, value);
            }
        }

        #endregion UnitBase
    }
}
