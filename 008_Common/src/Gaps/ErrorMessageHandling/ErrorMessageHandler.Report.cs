using System;
using System.Windows.Forms;
using MelnoZa.Common.Exceptions;
using Velbebex.Common;

namespace MelnoZa.Common.ErrorMessageHandling
{
    public static partial class ErrorMessageHandler
    {
        /// <summary>
        /// Reports an error the ways <paramref name="actions"/> asks: a message box (unless the graphical user
        /// interface is suppressed), the trace file, the command line (standard error), an exception, and an
        /// exit of the application with <paramref name="exitCode"/>. <see cref="ReportActions.Auto"/> reports on
        /// the command line when the interface is suppressed, else in a message box, and always to the trace file.
        /// </summary>
        public static void ReportError(this Exception exception, ReportActions actions, string messageForDisplayToUser = null, string messageForTraceFile = null, string messageForCommandLine = null, string messageBoxTitle = null, MessageBoxIcon? messageBoxIcon = null, CommandLineExitCode? exitCode = null)
        {
            if (actions.HasFlag(ReportActions.Auto))
            {
                actions |= ReportActions.WriteToTracer | (SuppressGraphicalUserInterface ? ReportActions.ReportOnCommandLine : ReportActions.ShowMessageBox);
            }

            if (actions.HasFlag(ReportActions.WriteToTracer))
            {
                Tracer.WriteError(messageForTraceFile ?? messageForDisplayToUser ?? exception?.Message ?? string.Empty);
                if (exception != null)
                {
                    Tracer.WriteException(exception, true);
                }
            }

            if (actions.HasFlag(ReportActions.ReportOnCommandLine))
            {
                Console.Error.WriteLine(messageForCommandLine ?? messageForDisplayToUser ?? exception?.Message);
            }

            if (actions.HasFlag(ReportActions.ShowMessageBox) && !SuppressGraphicalUserInterface)
            {
                MessageBox.Show(messageForDisplayToUser ?? exception?.Message, messageBoxTitle ?? Application.ProductName, MessageBoxButtons.OK, messageBoxIcon ?? MessageBoxIcon.Error);
            }

            CommandLineExitCode code = exitCode ?? CommandLineExitCode.GeneralError;
            if (actions.HasFlag(ReportActions.ExitApplication)
                || (actions.HasFlag(ReportActions.ExitApplicationIfGuiErrorDisplayIsSuppressed) && SuppressGraphicalUserInterface))
            {
                ApplicationExitAction?.Invoke(code);
            }

            if (actions.HasFlag(ReportActions.ThrowException))
            {
                string message = messageForTraceFile ?? messageForDisplayToUser ?? exception?.Message;
                throw exception == null
                    ? new ErrorMessageException(message, code, messageForTraceFile, messageForDisplayToUser)
                    : new ErrorMessageException(message, exception, code, messageForTraceFile, messageForDisplayToUser);
            }
        }
    }
}
