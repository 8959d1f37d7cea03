/*
 * Carries an exit code and optional trace-file and user-display texts alongside the base exception
 * message, all held in read-only fields and exposed through getters.
 */
using System;
using MelnoZa.Common.ErrorMessageHandling;

namespace MelnoZa.Common.Exceptions
{
    [Serializable]
    public class ErrorMessageException : Exception
    {
        private readonly CommandLineExitCode exitCode;
        private readonly string messageForTraceFile;
        private readonly string messageForDisplayToUser;

        /// <summary>
        /// Leaves the exit code as default(CommandLineExitCode) rather than GeneralError, and both
        /// texts null.
        /// </summary>
        public ErrorMessageException()
        {
        }

        /// <summary>
        /// The first argument becomes the base Message; the exit code falls back to GeneralError,
        /// and the extra texts stay null unless given.
        /// </summary>
        public ErrorMessageException(string message, CommandLineExitCode exitCode = CommandLineExitCode.GeneralError, string messageForTraceFile = null, string messageForDisplayToUser = null)
            : base(message)
        {
            this.exitCode = exitCode;
            this.messageForTraceFile = messageForTraceFile;
            this.messageForDisplayToUser = messageForDisplayToUser;
        }

        /// <summary>
        /// Same as the previous constructor, but also keeps inner as the base InnerException.
        /// </summary>
        public ErrorMessageException(string message, Exception inner, CommandLineExitCode exitCode = CommandLineExitCode.GeneralError, string messageForTraceFile = null, string messageForDisplayToUser = null)
            : base(message, inner)
        {
            this.exitCode = exitCode;
            this.messageForDisplayToUser = messageForDisplayToUser;
            this.messageForTraceFile = messageForTraceFile;
        }

        public CommandLineExitCode ExitCode
        {
            get { return exitCode; }
        }

        public string MessageForTraceFile
        {
            get { return messageForTraceFile; }
        }

        public string MessageForDisplayToUser
        {
            get { return messageForDisplayToUser; }
        }
    }
}
