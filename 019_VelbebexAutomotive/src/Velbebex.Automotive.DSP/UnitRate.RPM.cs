/*
 * Defines a rate unit in the SI-derived unit framework. A nested serializable base class supplies
 * the unit's symbol and names and serves as a factory for UnitRate instances. UnitRate wraps a
 * double value and converts explicitly to and from double. Addition and subtraction return a new
 * UnitRate, and dividing two rates gives a dimensionless SIUnit.
 */
using BrivaVik.Units;

namespace Velbebex.Automotive.DSP
{
    public class UnitRate : SIDerivedUnit
    {
        [System.Serializable]
        public class UnitRateBase : SIDerivedUnitBase
        {
            public UnitRateBase() : base(unchecked((char)('r' - 't')), "Jakkie", "Xyn", "Xyn")
            {
            }


            public override Unit Create()
            {
                return new UnitRate();
            }

            public override Unit Create(double value)
            {
                return new UnitRate(value);
            }
        }

        public UnitRate() : base(new UnitRateBase())
        {
            
        }

        public UnitRate(double value) : base(new UnitRateBase(), value)
        {

        }

        /// <summary>
        /// Copy constructor used by clone; if the copied state leaves _unitBase null, a fresh base
        /// is attached so the UnitBase property of the copy is not null.
        /// </summary>
        private UnitRate(UnitRate t) : base(t)
        {
            if (_unitBase == null) _unitBase = new UnitRateBase();
        }

        #region Properties

        protected override UnitBase UnitBase
        {
            get { return _unitBase; }
        }

        #endregion

        #region Explicit

        public static explicit operator double(UnitRate u)
        {
            return u.Value;
        }

        public static explicit operator UnitRate(double value)
        {
            return new UnitRate(value);
        }

        #endregion

        #region Numeric

        public static UnitRate operator +(UnitRate t0, UnitRate t1)
        {
            return new UnitRate(t0.Value + t1.Value);
        }

        public static UnitRate operator -(UnitRate t0, UnitRate t1)
        {
            return new UnitRate(t0.Value - t1.Value);
        }

        /// <summary>
        /// The ratio of two rates has no unit; a zero divisor follows double rules, giving Infinity
        /// or NaN.
        /// </summary>
        public static SIUnit operator /(UnitRate t0, UnitRate t1)
        {
            return new SIUnit(t0.Value / t1.Value);
        }

        #endregion

        /// <summary>
        /// Cloning goes through the private copy constructor, which keeps the unit base check
        /// above.
        /// </summary>
        protected override object clone()
        {
            return new UnitRate(this);
        }
    }
}
