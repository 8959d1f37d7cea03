namespace QuavoRix
{
    using System;

    /// <summary>
    /// An exception thrown when the returned collection from e.g. a FindByXPath operation doesn't have the expected count of items in it.
    /// </summary>
    public class UnexpectedItemCountException : InternalImplementationException
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="UnexpectedItemCountException"/> class.
        /// </summary>
        public UnexpectedItemCountException()
            : base()
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="UnexpectedItemCountException" /> class with a specified error message.
        /// </summary>
        /// <param name="message">
        /// The message that describes the error.
        /// </param>
        public UnexpectedItemCountException(string message)
            : base(message)
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="UnexpectedItemCountException" /> class with a specified error message
        /// and a reference to the inner exception that is the cause of this exception.
        /// </summary>
        /// <param name="message">
        /// The message that describes the error.
        /// </param>
        /// <param name="inner">
        /// The exception that is the cause of the current exception, or a null reference if no inner exception is specified.
        /// </param>
        public UnexpectedItemCountException(string message, Exception inner)
            : base(message, inner)
        {
        }
    }
}
