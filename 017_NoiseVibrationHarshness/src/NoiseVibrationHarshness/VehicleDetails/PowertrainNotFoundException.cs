/*
 * Exception for a powertrain that cannot be found. It carries an int hash code, and its Message
 * combines a resource text with that code.
 */
using System.Text;

namespace NoiseVibrationHarshness.VehicleDetails
{
    using System;
    using Properties;

    [Serializable]
    public class PowertrainNotFoundException : Exception
    {
        /// <summary>
        /// Parsed once for the type; the format takes two arguments, which Message fills in.
        /// </summary>
        private static readonly CompositeFormat _messageFormat = CompositeFormat.Parse(Resources.CarNotFoundException_Message__0__Car__1_);
        private int hashCode;

        public PowertrainNotFoundException() : base()
        {
        }

        public PowertrainNotFoundException(int hashCode)
        {
            this.hashCode = hashCode;
        }

        public PowertrainNotFoundException(string message) : base(message)
        {
        }

        public PowertrainNotFoundException(string message, Exception innerException) : base(message, innerException)
        {
        }

        public override string Message
        {
            get
            {
                // Built on every read from the resource text in the message field and HashCode,
                // whichever constructor ran. The field initializer runs before any constructor
                // body.
                return string.Format(System.Globalization.CultureInfo.CurrentCulture, _messageFormat, message, this.hashCode);
            }
        }

        public int HashCode
        {
            get
            {
                return this.hashCode;
            }
            set
            {
                this.hashCode = value;
            }
        }

        private readonly string message = Resources.CarNotFoundException_Message;
    }
}
