namespace CylinderCompression
{
    using MelnoZa.Common;

    /// <summary>
    /// Custom exception to say the RPM is too high
    /// </summary>
    public class RPMTooHighException : UserStopException
    {
        /// <summary>
        /// Derives from UserStopException, so any handler for that type also catches this one.
        /// </summary>
        public RPMTooHighException()
        {
        }
    }
}
