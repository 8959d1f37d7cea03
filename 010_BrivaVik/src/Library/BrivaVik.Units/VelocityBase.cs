/*
 * Describes a derived unit made of one Length in the numerator and one Time in the denominator.
 * Its Create overloads build Velocity instances, either empty or holding a given value.
 */
using System;

namespace BrivaVik.Units
{
    [Serializable]
    sealed class VelocityBase : SIDerivedUnitBase
    {
        #region Constructors

        public VelocityBase()
            : base((char)Constants.um(89), StringResources.GetString(12165), StringResources.GetString(12280), StringResources.GetString(12034))
        {
            this.mulBaseUnit = new SIBaseUnitBase[] { StaticUnits.Length };
            // The prefixed list is the same array object as the base list, not a copy, so changing
            // one changes the other.
            this.mulPrefUnit = this.mulBaseUnit;

            this.divBaseUnit = new SIBaseUnitBase[] { StaticUnits.Time };
            this.divPrefUnit = this.divBaseUnit;
		}

        #endregion Constructors

        #region Methods

        public override BrivaVik.Units.Unit Create()
        {
			return new Velocity();
        }

        public override BrivaVik.Units.Unit Create(double a)
        {
			return new Velocity(a);
        }

		#endregion Methods
	}
}
