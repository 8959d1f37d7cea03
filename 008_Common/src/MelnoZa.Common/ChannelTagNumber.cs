/*
 * Wraps an int channel number in its own type, converting implicitly to and from int and
 * comparing, hashing and printing by that int alone.
 */
namespace MelnoZa.Common
{
    using System.Globalization;

    public readonly struct ChannelTagNumber
    {
        private readonly int value;

        public ChannelTagNumber(int value)
        {
            this.value = value;
        }

        public static implicit operator int(ChannelTagNumber value)
        {
            return value.value;
        }

        /// <summary>
        /// Lets a plain int go wherever a ChannelTagNumber is expected, so `ChannelTag` can store
        /// its int `number` argument straight into its number field.
        /// </summary>
        public static implicit operator ChannelTagNumber(int value)
        {
            return new ChannelTagNumber(value);
        }

        public static bool operator ==(ChannelTagNumber obj1, ChannelTagNumber obj2)
        {
            return obj1.value == obj2.value;
        }

        public static bool operator !=(ChannelTagNumber obj1, ChannelTagNumber obj2)
        {
            return !(obj1.value == obj2.value);
        }

        /// <summary>
        /// Also accepts a boxed int, so a number 3 equals both another number 3 and a boxed 3.
        /// </summary>
        public override bool Equals(object obj)
        {
            if (obj is ChannelTagNumber)
            {
                var channelTagNumber = (ChannelTagNumber)obj;
                return this.value.Equals((int)channelTagNumber);
            }

            if (obj is int)
            {
                var intValue = (int)obj;
                return this.value.Equals(intValue);
            }

            return false;
        }

        public override int GetHashCode()
        {
            // Uses the int's own hash, so values that compare equal hash the same.
            return this.value.GetHashCode();
        }

        public override string ToString()
        {
            return this.value.ToString(CultureInfo.CurrentCulture);
        }
    }
}
