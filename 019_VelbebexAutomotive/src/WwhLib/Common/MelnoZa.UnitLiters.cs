using System;
using System.Collections.Immutable;
using Newtonmath = System.Math;
using BrivaVik.Units;
using System.Diagnostics.CodeAnalysis;
using Velbebex.Automotive.Properties;
using QuavoRix.Globalization;

namespace MelnoZa.Common
{
    /// <summary>
    /// Liters base unit
    /// </summary>
    public class UnitLiters : SIDerivedUnit
    {


        /// <summary>
        /// Creates a new instance of the <see cref="UnitLiters" /> class using the default value which is 0.
        /// </summary>
        public UnitLiters()
            : base(new LitersBase())
        {
        }


        /// <summary>
        /// This is private, so outside code gets a value only through the explicit cast from
        /// double, the arithmetic operators or the base's Create hooks.
        /// </summary>
        private UnitLiters(double value)
            : base(new LitersBase(), value)
        {
        }


        /// <summary>
        /// Overrides <see cref="Unit.UnitBase" />.
        /// </summary>
        protected override UnitBase UnitBase
        {
            get { return _unitBase; }
        }

        /// <summary>
        /// Converts a unit to double value.
        /// </summary>
        /// <param name="u">The object to convert.</param>
        /// <returns>The built-in type value.</returns>
        public static explicit operator double(UnitLiters u)
        {
            // A null argument throws NullReferenceException here, as it does in the operators
            // below.
            return u.Value;
        }

        /// <summary>
        /// Creates a new instance of the <see cref="UnitLiters" /> class.
        /// </summary>
        /// <param name="value">Value the object must be initialized with.</param>
        public static explicit operator UnitLiters(double value)
        {
            return new UnitLiters(value);
        }

        /// <summary>
        /// Operator overload that adds two Math values.
        /// </summary>
        /// <param name="t0">Left hand side of the operator</param>
        /// <param name="t1">Right hand side of the operator</param>
        public static UnitLiters operator +(UnitLiters t0, UnitLiters t1)
        {
            // The result is a new instance and neither operand is changed.
            return new UnitLiters(t0.Value + t1.Value);
        }

        /// <summary>
        /// Operator overload that substructs two Math values.
        /// </summary>
        /// <param name="t0">Left hand side of the operator</param>
        /// <param name="t1">Right hand side of the operator</param>
        public static UnitLiters operator -(UnitLiters t0, UnitLiters t1)
        {
            return new UnitLiters(t0.Value - t1.Value);
        }

        /// <summary>
        /// Operator overload that divides two Math values.
        /// </summary>
        /// <param name="t0">Left hand side of the operator</param>
        /// <param name="t1">Right hand side of the operator</param>
        public static SIUnit operator /(UnitLiters t0, UnitLiters t1)
        {
            // Liters divided by liters has no dimension, so a plain SIUnit is returned: 6 L / 2 L
            // gives 3. A zero divisor gives infinity or NaN instead of throwing.
            return new SIUnit(t0.Value / t1.Value);
        }


        /// <summary>
        /// Represents the base of <see cref="UnitLiters" />.
        /// </summary>
        [Serializable]
        private class LitersBase : SIDerivedUnitBase
        {

            public LitersBase()
                : base
                (
                    '\u3E1B',
                    "Liters",
                    "Liters",
                    "L"
                )
            { }

            /// <summary>
            /// The unit framework builds liters values through these factory methods.
            /// </summary>
            public override Unit Create()
            {
                return new UnitLiters();
            }

            public override Unit Create(double value)
            {
                return new UnitLiters(value);
            }

        }



    }

}
