/*
 * Routes every error report through a ReportError overload that takes an exception, which may be
 * null, and separate message strings. The two static properties are settings shared by all
 * callers.
 */
using System;
using System.Windows.Forms;

namespace MelnoZa.Common.ErrorMessageHandling
{
    public static partial class ErrorMessageHandler
    {
        public static bool SuppressGraphicalUserInterface { get; set; }

        public static Action<CommandLineExitCode> ApplicationExitAction { get; set; }

        public static void ReportError(ReportActions actions, ErrorMessageDetails errorMessageDetails, CommandLineExitCode? exitCode = null)
        {
            // The cast types the null as an Exception, so the call resolves to the overload taking
            // an exception and passes none.
            ReportError((Exception)null, actions, errorMessageDetails, exitCode);
        }

        public static void ReportError(ReportActions actions, string messageForDisplayToUser = null, string messageForTraceFile = null, string messageForCommandLine = null, string messageBoxTitle = null, MessageBoxIcon? messageBoxIcon = null, CommandLineExitCode? exitCode = null)
        {
            ReportError((Exception)null, actions, messageForDisplayToUser, messageForTraceFile, messageForCommandLine, messageBoxTitle, messageBoxIcon, exitCode);
        }

        /// <summary>
        /// An extension method, so it can be called as exception.ReportError(...); it unpacks the
        /// details record into the string-based overload.
        /// </summary>
        public static void ReportError(this Exception exception, ReportActions actions, ErrorMessageDetails errorMessageDetails, CommandLineExitCode? exitCode = null)
        {
            ReportError(
                exception,
                actions,
                errorMessageDetails?.MessageForDisplayToUser,
                errorMessageDetails?.MessageForTraceFile,
                errorMessageDetails?.MessageForCommandLine,
                errorMessageDetails?.MessageBoxTitle,
                errorMessageDetails?.MessageBoxIcon,
                exitCode);
        }
    }
}
