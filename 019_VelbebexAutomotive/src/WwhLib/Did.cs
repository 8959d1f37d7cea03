using System;
namespace Velbebex.Automotive
{
    /// <summary>
    /// Data Identifier (DID) in accordance with ISO 14229 (UDS).
    /// </summary>
    public readonly struct Did
    {
        /// <summary>
        /// Both implicit conversions pass the raw int through unchanged, so any int is accepted,
        /// negatives included. default(Did) holds 0.
        /// </summary>
        readonly int value;

        /// <summary>
        /// Initializes a new instance of the <see cref="Did"/> class with the specified value
        /// </summary>
        /// <param name="value">The value to be converted to a <see cref="Did"/>.</param>
        public Did(int value) => this.value = value;

        /// <summary>
        /// Implicitly converrs to an <see cref="Int32"/>.
        /// </summary>
        public static implicit operator int(Did value) => value.value;

        /// <summary>
        /// Implicitly converrs to an <see cref="Did"/>.
        /// </summary>
        public static implicit operator Did(int value) => new Did(value);
    }
}
