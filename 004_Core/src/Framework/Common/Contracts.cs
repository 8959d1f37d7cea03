using System;

namespace QuavoRix
{
    /// <summary>
    /// Checks of the conditions a method needs from its caller.
    /// </summary>
    public static class Contracts
    {
        /// <summary>Throws <see cref="ArgumentException"/> when <paramref name="condition"/> is false.</summary>
        public static void Requires(bool condition, string message = "A precondition of the method is not met.")
        {
            if (!condition)
            {
                throw new ArgumentException(message);
            }
        }
    }
}
