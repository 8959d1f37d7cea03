namespace QuavoRix
{
    /// <summary>
    /// This helper class takes a value (of any type) and wraps it in a value can be passed by reference.
    /// </summary>
    /// <typeparam name="T">
    /// The type of value that is wrapped.
    /// </typeparam>
    public class WrappedValue<T>
    {
        /// <summary>
        /// Because this is a class, every holder of the same instance sees assignments to Value.
        /// This lets a value be shared and updated across objects and lambdas.
        /// </summary>
        private T data;

        /// <summary>
        /// Initializes a new instance of the <see cref="WrappedValue{T}"/> class.
        /// </summary>
        /// <param name="value">
        /// the value to wrap and return.
        /// </param>
        public WrappedValue(T value)
        {
            this.data = value;
        }

        /// <summary>
        /// Gets or sets the value that is wrapped.
        /// </summary>
        public T Value
        {
            get
            {
                return this.data;
            }

            set
            {
                this.data = value;
            }
        }

        /// <summary>
        /// Returns a string representation for this instance.
        /// </summary>
        /// <returns>
        /// A string that represents the current Object.
        /// </returns>
        public override string ToString()
        {
            // A null wrapped value renders as an empty string, never null.
            if (Value is not null)
            {
                return Value.ToString()!;
            }

            return string.Empty;
        }
    }
}
