/*
 * Describes volume as three Length factors and no divisors, which is m³. Both Create overloads
 * return Volume instances.
 */
using System;

namespace BrivaVik.Units
{
    [Serializable]
    sealed class VolumeBase : SIDerivedUnitBase
    {
        #region Constructors

        public VolumeBase() : base((char)Constants.um(91), StringResources.GetString(4260), StringResources.GetString(4255), StringResources.GetString(4251))
        {
            mulBaseUnit = new SIBaseUnitBase[] { StaticUnits.Length, StaticUnits.Length, StaticUnits.Length };
            mulPrefUnit = mulBaseUnit;

            // The chained assignment gives divPrefUnit and divBaseUnit the same empty array, so
            // the unit has no denominator.
            divPrefUnit = divBaseUnit = new SIBaseUnitBase[] { };
        }

        #endregion Constructors

        #region Methods

        public override BrivaVik.Units.Unit Create()
        {
			return new Volume();
        }

        public override BrivaVik.Units.Unit Create(double a)
        {
			return new Volume(a);
        }

		#endregion Methods
	}
}
