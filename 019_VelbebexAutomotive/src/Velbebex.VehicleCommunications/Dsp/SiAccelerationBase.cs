using System;
using BrivaVik.Units;

namespace Velbebex.Automotive.DSP
{
    /// <summary>
    /// UnitBase for a Meters per Second Squared (m ? s?).
    /// </summary>
    [Serializable]
    public class SiAccelerationBase : SIDerivedUnitBase
    {
        /// <summary>
        /// Instance for a singleton.
        /// </summary>
        private static readonly SiAccelerationBase instance = new SiAccelerationBase();

        /// <summary>
        /// Private constructor, String is the primary name of the unit, and the remaining arguments are aliases the unit
        /// will respond to when parsing a string.
        /// </summary>
        private SiAccelerationBase()
            : base('m', "AccelerationBase", "m/s2", "m/s2")
        {
        }

        /// <summary>
        /// Access the Singleton instance of the one and only AccelerationBase object.
        /// </summary>
        public static SiAccelerationBase Instance { get { return instance; } }

        /// <summary>
        /// Creates a Acceleration with the implementation of this AccelerationBase. Required by UnitBase.
        /// </summary>
        /// <returns>A Acceleration.</returns>
        public override Unit Create()
        {
            // This base produces GForce objects. Its instance field is readonly, unlike
            // OrderBase's, so the singleton cannot be replaced.
            return new GForce(this);
        }

        /// <summary>
        /// Returns a Acceleration with the implementation of this AccelerationBase with the value argument. 
        /// Required by UnitBase.
        /// </summary>
        /// <param name="value">Value to assign to the value field.</param>
        /// <returns>A Acceleration.</returns>
        public override Unit Create(double value)
        {
            // The value is stored as given, and no scaling is applied when the GForce is created.
            return new GForce(this, value);
        }
    }
}
