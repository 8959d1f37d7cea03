namespace CylinderBalance
{
    /// <summary>
    /// The exception that is thrown for a noise level error.
    /// </summary>
    public class NoiseLevelException : CylinderBalanceException
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="NoiseLevelException" /> class.
        /// </summary>
        public NoiseLevelException() : base()
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="NoiseLevelException" /> class with a specified error message.
        /// </summary>
        /// <param name="message">The message that describes the error.</param>
        public NoiseLevelException(string? message) : base(message)
        {
        }
        /// <summary>
        /// Initializes a new instance of the <see cref="NoiseLevelException" /> class with a specified error message and a reference to the inner exception that is the cause of this exception.
        /// </summary>
        /// <param name="message">The message that describes the error.</param>
        /// <param name="innerException">The exception that is the cause of the current exception. If the innerException parameter is not null, the current exception is raised in a catch block that handles the inner exception.</param>
        public NoiseLevelException(string? message, System.Exception? innerException) : base(message, innerException)
        {
        }
    }
}
