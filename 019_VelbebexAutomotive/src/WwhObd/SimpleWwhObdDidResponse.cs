/*
 * Immutable result that pairs a WwhObdDidType with a double value; both are fixed by the
 * constructor and exposed through read-only properties.
 */
using Velbebex.Automotive.Configuration.Iso15765;

namespace Velbebex.Automotive.OBD.J2534.Protocols
{
    public class SimpleWwhObdDidResponse
    {
        private readonly WwhObdDidType didType;
        private readonly double value;

        /// <summary>
        /// The explicit base() call can only reach object's constructor, since the class declares
        /// no base type.
        /// </summary>
        public SimpleWwhObdDidResponse(
            WwhObdDidType didType,
            double value) : base()
        {
            this.didType = didType;
            this.value = value;
        }

        /// <inheritdoc cref="WwhObdDidType"/>
        public WwhObdDidType DidType => this.didType;

        /// <summary>
        /// Returned exactly as stored; no scaling or unit conversion happens here.
        /// </summary>
        public double Value => this.value;
    }
}
