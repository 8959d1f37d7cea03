using System;

namespace Velbebex.Automotive.RP1210
{
    /// <summary>Raised when a late-bound COM call that must return a value returns nothing.</summary>
    public class NullInvokeMemberResponseException : Exception
    {
        public NullInvokeMemberResponseException(string message)
            : base(message)
        {
        }

        public static void ThrowIfNull(object response)
        {
            if (response is null)
            {
                throw new NullInvokeMemberResponseException("The COM library returned no value.");
            }
        }
    }
}
