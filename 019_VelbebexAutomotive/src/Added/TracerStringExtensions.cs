/*
 * Lets a string be traced as info or as a warning by a call on the string itself, passing the
 * caller's member, file and line to Tracer.
 */
using System.Runtime.CompilerServices;

namespace Velbebex.Common
{
    /// <summary>Writes a message to the trace file: <c>"text".WriteInfo()</c>.</summary>
    internal static class TracerStringExtensions
    {
        /// <summary>
        /// The compiler fills in the caller attributes at the call site, so callers pass only the
        /// message.
        /// </summary>
        internal static void WriteInfo(this string message, [CallerMemberName] string caller_name = "",
            [CallerFilePath] string callerfilepath = "", [CallerLineNumber] int callerlinenumber = 0)
            => Tracer.WriteInfo(message, "", true, false, caller_name, callerfilepath, callerlinenumber);

        internal static void WriteWarning(this string message, [CallerMemberName] string caller_name = "",
            [CallerFilePath] string callerfilepath = "", [CallerLineNumber] int callerlinenumber = 0)
            => Tracer.WriteWarning(message, "", true, false, caller_name, callerfilepath, callerlinenumber);
    }
}
