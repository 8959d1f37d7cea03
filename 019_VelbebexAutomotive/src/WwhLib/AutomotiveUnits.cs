using Velbebex.Automotive.AutomotiveUnits;
using BrivaVik.Units;
namespace Velbebex.Automotive
{
    /// <summary>
    /// Represents an MPH speed measurement in our code base.
    /// </summary>
    public class UnitMph : AutoUnit
    {
        /// <summary>
        /// The suffix we use to identify MPH values in our data.
        /// </summary>
        private const string suffix = "Mph";
        /// <summary>
        /// Initializes a new instance of the <see cref="UnitMph"/> class.
        /// </summary>
        public UnitMph() : base(1.0, suffix) { }
        /// <summary>
        /// Override the default conversion from MPH to a string.
        /// </summary>
        /// <param name="value">The speed in MPH.</param>
        /// <returns>The string representation of this MPH value.</returns>
        public override string ToString(double value)
        {
            // The suffix is the same constant passed to the base constructor, so the displayed
            // text matches the unit's own suffix. Change both together.
            return AutoUnit.DisplayString(value, suffix);
        }
    }
    
    /// <summary>
    /// Represents an RPM speed measurement in our code base.
    /// </summary>
    public class UnitRpm : AutoUnit
    {
        /// <summary>
        /// The suffix we use to identify RPM values in our data.
        /// </summary>
        private const string suffix = "RPM";
        /// <summary>
        /// Initializes a new instance of the <see cref="UnitRpm"/> class.
        /// </summary>
        public UnitRpm() : base(1.0, suffix) { }
        /// <summary>
        /// Override the default conversion from RPM to a string.
        /// </summary>
        /// <param name="value">The speed in RPM.</param>
        /// <returns>The string representation of this RPM  value.</returns>
        public override string ToString(double value)
        {
            // The shared helper builds the text, so RPM values format like the other units. The
            // suffix must stay the one given to the base constructor.
            return AutoUnit.DisplayString(value, suffix);
        }
    }
}
