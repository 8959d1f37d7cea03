/*
 * Bundles the texts and message box settings for one error; the shorter constructor copies one
 * message into the display, trace file and command line texts.
 */
using System.Windows.Forms;

namespace MelnoZa.Common.ErrorMessageHandling
{
    public record ErrorMessageDetails(
        string MessageForDisplayToUser = null,
        string MessageForTraceFile = null,
        string MessageForCommandLine = null,
        string MessageBoxTitle = null,
        MessageBoxIcon? MessageBoxIcon = null)
    {
        public ErrorMessageDetails(string message = null, string messageBoxTitle = null, MessageBoxIcon? messageBoxIcon = null)
            : this(message, message, message, messageBoxTitle, messageBoxIcon)
        {
        }
    }
}
