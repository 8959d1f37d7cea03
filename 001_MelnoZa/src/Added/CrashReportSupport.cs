/*
 * Provides a crash reporter's text, a dialog listing the files of a report, and a mailer that
 * opens the system's Simple MAPI send window. The mailer keeps its recipients and attachments in
 * two lists that persist across sends, since the class has no member that empties them.
 * SendMailPopup copies both lists into unmanaged arrays of MAPI descriptors, points one
 * MapiMessage at them, calls MAPISendMail and then frees the arrays in a finally block.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using System.Windows.Forms;

namespace Velbebex.ErrorReporting.Properties
{
    /// <summary>The crash reporter's texts.</summary>
    internal static class Resources
    {
        internal static string ExceptionPrimaryDialog_click_here => "click here";
    }
}

namespace Velbebex.ErrorReporting.ExternalExceptionReporter
{
    /// <summary>Lists the files a crash report holds.</summary>
    internal sealed class ReportContentsDialog : Form
    {
        public ReportContentsDialog(IDictionary<string, string> files)
        {
            Text = "Report contents";
            StartPosition = FormStartPosition.CenterParent;
            var list = new ListBox { Dock = DockStyle.Fill, Name = "filesListBox" };
            list.Items.Add("Readme.txt");
            // Keys that exist neither as a file nor as a folder are left out, so "a.log" is
            // omitted if it has been deleted. "Readme.txt" above is always listed, without any
            // check.
            list.Items.AddRange(files.Keys.Where(f => File.Exists(f) || Directory.Exists(f)).Cast<object>().ToArray());
            var close = new Button { Dock = DockStyle.Bottom, Text = "Close", DialogResult = DialogResult.OK };
            Controls.Add(list);
            Controls.Add(close);
            AcceptButton = close;
        }
    }
}

namespace Velbebex.Common
{
    /// <summary>Sends an e-mail through the system's Simple MAPI mail program (mapi32.dll), showing its send window.</summary>
    internal sealed class MAPI
    {
        /// <summary>
        /// MAPI_LOGON_UI lets MAPI prompt for a logon when none exists. MAPI_DIALOG (0x8) shows the
        /// send window instead of sending silently.
        /// </summary>
        private const int MapiLogonUI = 0x1;
        private const int MapiDialog = 0x8;
        private const int MapiTo = 1;
        private readonly List<string> attachments = new List<string>();
        private readonly List<string> recipients = new List<string>();

        public void AddAttachment(string path) => attachments.Add(path);

        public void AddRecipientTo(string address) => recipients.Add(address);

        /// <summary>Opens the mail program's send window; throws when there is no MAPI mail program.</summary>
        public void SendMailPopup(string subject, string body)
        {
            var recipientSize = Marshal.SizeOf(typeof(MapiRecipDesc));
            var fileSize = Marshal.SizeOf(typeof(MapiFileDesc));
            // At least one slot is allocated even for empty lists, so each block is a real
            // allocation to pass and to free. The counts in the message still say 0.
            var recipientBlock = Marshal.AllocHGlobal(recipientSize * Math.Max(1, recipients.Count));
            var fileBlock = Marshal.AllocHGlobal(fileSize * Math.Max(1, attachments.Count));
            try
            {
                for (var i = 0; i < recipients.Count; i++)
                {
                    // Descriptors are packed back to back, so recipient 2 starts at 2 *
                    // recipientSize. Only the display name is set; the address stays null for the
                    // mail program to resolve.
                    Marshal.StructureToPtr(new MapiRecipDesc { recipClass = MapiTo, name = recipients[i] }, recipientBlock + i * recipientSize, false);
                }

                for (var i = 0; i < attachments.Count; i++)
                {
                    // A position of -1 tells MAPI not to place the attachment inside the note
                    // text. The file name without folders is what the mail program displays.
                    Marshal.StructureToPtr(new MapiFileDesc { position = -1, path = attachments[i], name = Path.GetFileName(attachments[i]) }, fileBlock + i * fileSize, false);
                }

                var message = new MapiMessage
                {
                    subject = subject,
                    noteText = body,
                    recipCount = recipients.Count,
                    recips = recipientBlock,
                    fileCount = attachments.Count,
                    files = fileBlock,
                };
                // MapiMessage is a class, so it is marshalled as a pointer to its sequential
                // layout, which is what MAPISendMail expects.
                var error = MAPISendMail(IntPtr.Zero, IntPtr.Zero, message, MapiLogonUI | MapiDialog, 0);
                // 0 means success and 1 is MAPI_USER_ABORT, so closing the send window without
                // sending does not throw.
                if (error > 1)
                {
                    throw new InvalidOperationException("MAPISendMail failed with error " + error + ".");
                }
            }
            finally
            {
                Marshal.FreeHGlobal(recipientBlock);
                Marshal.FreeHGlobal(fileBlock);
            }
        }

        [DllImport("MAPI32.DLL", CharSet = CharSet.Ansi)]
        private static extern int MAPISendMail(IntPtr session, IntPtr hwnd, MapiMessage message, int flags, int reserved);

        /// <summary>
        /// The field order must match the native MapiMessage exactly, because the struct is laid
        /// out sequentially. Reordering or removing a field shifts every pointer after it.
        /// </summary>
        [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Ansi)]
        private sealed class MapiMessage
        {
            public int reserved;
            public string subject;
            public string noteText;
            public string messageType;
            public string dateReceived;
            public string conversationID;
            public int flags;
            public IntPtr originator;
            public int recipCount;
            public IntPtr recips;
            public int fileCount;
            public IntPtr files;
        }

        [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Ansi)]
        private struct MapiFileDesc
        {
            public int reserved;
            public int flags;
            public int position;
            public string path;
            public string name;
            public IntPtr type;
        }

        [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Ansi)]
        private struct MapiRecipDesc
        {
            public int reserved;
            public int recipClass;
            public string name;
            public string address;
            public int eIDSize;
            public IntPtr entryID;
        }
    }
}
