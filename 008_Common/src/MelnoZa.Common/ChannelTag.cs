namespace MelnoZa.Common
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Text;

    using QuavoRix;

    using MelnoZa.Common.Exceptions;
    using MelnoZa.Common.Properties;

    /// <summary>
    /// Value type for one channel tag. Equality compares the tag type, and compares the number only
    /// for types whose SupportsNumbers() is true.
    /// </summary>
    public readonly struct ChannelTag : IEquatable<ChannelTag>
    {
        /// <summary>
        /// Cached once and used both to match characters and to list the valid ones. The enum
        /// values are read as the tag's character code.
        /// </summary>
        private static readonly IEnumerable<ChannelTagType> ChannelTagTypes = Enum.GetValues<ChannelTagType>();
        /// <summary>
        /// Represents a strobe signal.
        /// </summary>
        public static ChannelTag StrobeTag { get; } = new ChannelTag(ChannelTagType.T);
        
        public static ChannelTag AvailableTag { get; } = new ChannelTag(ChannelTagType.W);
        public static ChannelTag VTag { get; } = new ChannelTag(ChannelTagType.V);
        public static ChannelTag XTag { get; } = new ChannelTag(ChannelTagType.X);
        public static ChannelTag NullTag { get; } = new ChannelTag(default(ChannelTagType));  
        public static ChannelTag SparseEmptyValue { get; } = new ChannelTag(ChannelTagType.Null);



        private readonly ChannelTagType tagType;
        private readonly ChannelTagNumber tagNumber;

        /// <summary>
        /// Initializes a new instance of the <see cref="ChannelTag"/> class.
        /// </summary>
        /// <param name="tagType">Channel tag type.</param>
        /// <param name="number">The number (only for numbered channel types).</param>
        public ChannelTag(ChannelTagType tagType, int number = 0)
        {
            this.tagType = tagType;
            // For types without numbers, the number is stored as 0. This keeps Number uniform
            // across tags that compare equal.
            this.tagNumber = tagType.SupportsNumbers() ? number : 0;
        }

        public ChannelTag(char channelTagAsChar)
        {
            var channelType = CharToChannelTagType(channelTagAsChar);
            if (channelType.HasValue)
            {
                this.tagType = channelType.Value;

                // A digit maps to Unknown, and the digit itself is parsed as the tag number.
                if (this.TagType == ChannelTagType.Unknown)
                {
                    // Get its number
                    var number = CharTools.ParseAsInt32(channelTagAsChar);
                    this.tagNumber = number;
                }

                return;
            }

            // Reached when CharToChannelTagType returns null, meaning the character matches no tag
            // type.
            throw new ChannelTagException(Resources.ChannelExceptions0);
        }

        /// <summary>
        /// The ChannelTagType value for this ChannelTag instance.
        /// </summary>
        public ChannelTagType TagType
        {
            get { return this.tagType; }
        }

        /// <summary>
        /// The ChannelTagNumber value for this ChannelTag instance.
        /// </summary>
        public ChannelTagNumber Number
        {
            get { return this.tagNumber; }
        }


        /// <summary>
        /// Whether this ChannelTag instance is enabled.
        /// </summary>
        public bool IsEnabled
        {
            // Every tag except AvailableTag counts as enabled, including StrobeTag and numbered
            // tags.
            get { return this != ChannelTag.AvailableTag; }
        }

        /// <summary>
        /// Whether this ChannelTag instance is available.
        /// </summary>
        public bool IsAvailable
        {
            get { return this == ChannelTag.AvailableTag; }
        }

        /// <summary>
        /// Whether this ChannelTag instance is a strobe tag.
        /// </summary>
        public bool IsStrobe
        {
            get { return this == ChannelTag.StrobeTag; }
        }

        /// <summary>
        /// Whether this ChannelTag instance is not a strobe tag.
        /// </summary>
        public bool IsNonStrobe
        {
            get { return !this.IsStrobe; }
        }

        /// <summary>
        /// Numbers are ignored for types without numbers, so two such tags of the same type are
        /// always equal.
        /// </summary>
        public static bool operator ==(ChannelTag channelTag1, ChannelTag channelTag2)
        {
            var areEqual = (channelTag1.TagType == channelTag2.TagType);
            if (areEqual)
            {
                if (channelTag1.TagType.SupportsNumbers())
                {
                    areEqual = (channelTag1.Number == channelTag2.Number);
                }
            }

            return areEqual;
        }

        public static bool operator !=(ChannelTag channelTag1, ChannelTag channelTag2)
        {
            return !(channelTag1 == channelTag2);
        }

        /// <summary>
        /// Combines two channel tags into a collection of ChannelTags.
        /// </summary>
        public static ChannelTags operator +(ChannelTag channelTag1, ChannelTag channelTag2)
        {
            ChannelTag[] channelTags = [channelTag1, channelTag2];
            return ChannelTags.FromArray(channelTags);
        }

        public static ChannelTagType? CharToChannelTagType(char channelTagAsChar)
        {
            // Any digit yields Unknown. Any other character starts as null and keeps that value
            // unless it matches a type.
            var returnTagType = (ChannelTagType?)ChannelTagType.Unknown;

            if (!CharTools.IsDigit(channelTagAsChar))
            {
                returnTagType = null;

                // Upper-casing lets lower-case input match, so 't' and 'T' give the same type.
                channelTagAsChar = CharTools.ToUpperInvariant(channelTagAsChar);
                foreach (var channelTag in ChannelTagTypes)
                {
                    if (channelTagAsChar == (char)channelTag)
                    {
                        returnTagType = channelTag;
                        break;
                    }
                }
            }

            return returnTagType;
        }
        

        /// <summary>
        /// Returns a string as a sequence of as-interpreted-by-GarraRio characters that represent one or more valid channel tags e.g. "TABCDTW123456789"
        /// </summary>
        /// <returns></returns>
        public static string GetValidChannelTagCharacters()
        {
            var channelTagsSequence = "123456789";
            // Capacity is one character per type except Unknown, plus the nine digit characters.
            var builder = new StringBuilder(ChannelTagTypes.Count() - 1 + channelTagsSequence.Length);
            foreach (var tag in ChannelTagTypes)
            {
                // Unknown is skipped because numbered tags are written as the digits appended
                // below.
                if (tag == ChannelTagType.Unknown)
                    continue;

                builder.Append((char)tag);
            }
            builder.Append(channelTagsSequence);

            return builder.ToString();
        }

        public static ChannelTag FromInt32(int value)
        {
            return new ChannelTag(ChannelTagType.Unknown, value);
        }


        public static ChannelTag FromNumber(ChannelTagNumber value)
        {
            return new ChannelTag(ChannelTagType.Unknown, value);
        }

        /// <summary>
        /// Returns the int32 version of this ChannelTag.
        /// </summary>
        public int ToInt32()
        {
            // Only numbered types have a meaningful number. Any other type throws instead of
            // returning 0.
            if (this.TagType.SupportsNumbers())
                return this.Number;

            throw new ChannelTagException(Resources.ChannelExceptions2);
        }


        public ChannelTagNumber GetNumber()
        {
            if (this.TagType.SupportsNumbers())
                return this.Number;

            throw new ChannelTagException(Resources.ChannelExceptions1);
        }

        /// <summary>
        /// Returns a string representation of this ChannelTag.
        /// Not suitable for lookups and filenames (as user may prefer "Channel A" to "A")...
        /// 
        /// Display format: the number for numbered channel tags, otherwise the tag's character.
        /// </summary>
        public override string ToString()
        {
            var returnString = String.Empty;

            if (this.TagType.SupportsNumbers())
            {
                var number = (int)this.Number;

                // Numbered tags display as plain digits in the current culture, e.g. number 12
                // gives "12".
                returnString = number.ToString("D", System.Globalization.CultureInfo.CurrentCulture);
            }
            else
            {
                // The enum value is the character code, so the tag displays as its single letter.
                returnString = char.ConvertFromUtf32((int)this.TagType);
            }

            return returnString;
        }

        /// <summary>
        /// Converts this ChannelTag instance to a ChannelTags instance containing only this instance. 
        /// </summary>
        public ChannelTags ToChannelTags()
        {
            ChannelTag[] channelTags = [this];
            return ChannelTags.FromArray(channelTags);

        }

        #region IEquatable<ChannelTag> Members

        public bool Equals(ChannelTag other)
        {
            return this == other;
        }

        #endregion

        public override bool Equals(object obj)
        {
            if (obj is ChannelTag)
            {
                var instance = (ChannelTag)obj;
                return this.Equals(instance);
            }

            return false;
        }

        public override int GetHashCode()
        {
            var number = 0;
            if (this.TagType.SupportsNumbers())
            {
                number = this.Number;
            }

            // The number is mixed in only for numbered types, matching ==, so equal tags always
            // hash alike. For example, a type value t with number 5 hashes to (t * 37) ^ 5.
            return (int)this.TagType * 37 ^ number;
        }
    }
}
