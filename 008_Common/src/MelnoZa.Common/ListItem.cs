using System;

namespace MelnoZa.Common
{
    /// <summary>
    /// Used to make an item value+text pair where the value can be a specific type as well as the
    /// text can be custom text.
    /// </summary>
    public class ListItem<T> : IEquatable<ListItem<T>>, IEquatable<T>
    {
        /// <summary>
        /// Equality and hashing go by Value alone; text only affects ToString, so items that differ
        /// only in text are equal.
        /// </summary>
        private string text;
        private readonly T value;

        public ListItem(T value, string text)
        {
            this.text = text;
            this.value = value;
        }

        public T Value
        {
            get { return value; }
        }

        /// <summary>
        /// Indicates whether this instance and another <see cref="ListItem{T}"/> instance are equal.
        /// </summary>
        /// <param name="other">A <see cref="ListItem{T}"/> instance to compare with this instance.</param>
        /// <returns>true if this instance represents the same value as the <see cref="ListItem{T}"/>; otherwise, false.</returns>
        public bool Equals(ListItem<T> other)
        {
            if (other == null)
            {
                return false;
            }

            // A null Value equals only another null Value.
            if (Value == null)
            {
                return other.Value == null;
            }

            return Value.Equals(other.Value);
        }

        public override bool Equals(object obj)
        {
            ListItem<T> item = obj as ListItem<T>;
            if (item != null)
            {
                if (Value == null && item.Value == null)
                {
                    return true;
                }

                if (Value != null)
                {
                    return Value.Equals(item.Value);
                }

                return false;
            }

            // A bare T is also accepted, so an item whose Value is 5 equals a boxed int 5. A null
            // obj matches neither branch and reaches the last line.
            if (obj is T)
            {
                T tvalue = (T) obj;
                if (Value == null && tvalue == null)
                {
                    return true;
                }

                if (Value != null)
                {
                    return Value.Equals(tvalue);
                }

                return false;
            }

            // this new object will never equal the current instance if nothing of the above matches its type
            return base.Equals(obj);
        }

        public bool Equals(T other)
        {
            if (Value == null && other == null)
            {
                return true;
            }

            if (Value != null)
            {
                return Value.Equals(other);
            }

            return false;
        }
        public override int GetHashCode()
        {
            if (Value == null)
            {
                return base.GetHashCode();
            }

            // Taken from Value alone, so items with equal values but different text share a hash.
            return Value.GetHashCode();
        }

        /// <summary>
        /// Gets a string representation for the current <see cref="ListItem{T}"/> instance.
        /// </summary>
        /// <returns>A <see cref="String"/> that represents the current <see cref="ListItem{T}"/> instance.</returns>
        public override string ToString()
        {
            // Text, when set, wins over Value; without it the value's own ToString is used, or the
            // type name when Value is null.
            if (text != null)
            {
                return text;
            }

            if (Value == null)
            {
                return base.ToString();
            }

            return Value.ToString();
        }
    }
}
