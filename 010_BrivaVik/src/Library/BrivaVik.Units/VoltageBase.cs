/*
 * Describes the derived unit of voltage as Length·Length·Mass over Time·Time·Time·Current, which
 * is kg·m²/(s³·A). Create builds Voltage instances. Multiply and Divide map a second operand unit
 * to the unit of the result.
 */
using System;

namespace BrivaVik.Units
{
    [Serializable]
    sealed class VoltageBase : SIDerivedUnitBase
    {
        #region Constructors

        public VoltageBase() : base((char)Constants.um(90), StringResources.GetString(12137), StringResources.GetString(12129), StringResources.GetString(12127))
        {
            mulBaseUnit = new SIBaseUnitBase[] { StaticUnits.Length, StaticUnits.Length, StaticUnits.Mass };
            // Multipliers and prefixed multipliers share one array object.
            mulPrefUnit = mulBaseUnit;

            divBaseUnit = new SIBaseUnitBase[] { StaticUnits.Time, StaticUnits.Time, StaticUnits.Time, StaticUnits.Current };
            divPrefUnit = divBaseUnit;
        }

        #endregion Constructors

        #region Methods

        public override BrivaVik.Units.Unit Create()
        {
			return new Voltage();
        }

        public override BrivaVik.Units.Unit Create(double a)
        {
			return new Voltage(a);
        }

        protected override UnitBase Multiply(UnitBase a)
        {
            // Current is the only operand with a named result. Any other unit falls back to the
            // generic StaticUnits.SIUnit, as in Divide.
            if (a == StaticUnits.Current) return StaticUnits.Power;

            return StaticUnits.SIUnit;
        }

        protected override UnitBase Divide(UnitBase a)
        {
            // This keeps the metadata in line with Voltage's / operator, which returns a
            // Resistance for a Current divisor.
            if (a == StaticUnits.Current) return StaticUnits.Resistance;

            return StaticUnits.SIUnit;
        }
		#endregion Methods
	}
}
