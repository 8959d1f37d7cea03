/*
 * Appends timestamped entries to a single trace file in the user's data folder and keeps it open
 * for later entries. Every public write method funnels into Write, which formats the line and
 * then, under one shared lock, opens the file on first use, writes the line and flushes it.
 * Verbose entries and byte dumps are dropped unless SetVerboseLoggging has turned the flag on. If
 * the file can't be opened or written because of an I/O or access error, the line goes to debug
 * output and the caller sees no exception.
 */
using System;
using System.Diagnostics;
using System.Drawing;
using System.Globalization;
using System.IO;
using System.Runtime.CompilerServices;
using System.Text;
using Velbebex.Common.Preferences;

namespace Velbebex.Common
{
    /// <summary>
    /// The prefix written in front of a line of traced bytes.
    /// </summary>
    public enum ByteLogPrefix
    {
        /// <summary>Bytes sent.</summary>
        Tx,

        /// <summary>Bytes received.</summary>
        Received,
    }

    /// <summary>
    /// Writes the application's trace file (one line per entry: time, level, message, caller).
    /// Verbose entries and traced bytes are written only while verbose logging is switched on.
    /// </summary>
    public static class Tracer
    {
        /// <summary>The colour of comment lines (used to write blank separator lines).</summary>
        public static readonly Color Comments = Color.Gray;

        /// <summary>
        /// One lock guards both the writer and the cached file name. A C# lock can be re-entered by
        /// the thread that holds it, so Write can read TraceFileName while it already holds this
        /// lock.
        /// </summary>
        private static readonly object sync = new object();
        /// <summary>
        /// Stays null until the first entry. If opening the file fails, it stays null, so the next
        /// entry tries to open the file again.
        /// </summary>
        private static StreamWriter writer;
        private static string traceFileName;
        /// <summary>
        /// Set only by SetVerboseLoggging. WriteVerbose and WriteBytes read it without taking the
        /// lock.
        /// </summary>
        private static bool verboseLogging;

        /// <summary>Gets the full name of the trace file.</summary>
        public static string TraceFileName
        {
            get
            {
                lock (sync)
                {
                    // The name is worked out on the first read and then cached. Reading
                    // LocalUserData also creates the per-user folder if it doesn't exist yet.
                    return traceFileName ??= Path.Combine(ApplicationPaths.LocalUserData, "Trace.log");
                }
            }
        }

        /// <summary>Switches the verbose entries on or off.</summary>
        public static void SetVerboseLoggging(bool enabled)
        {
            verboseLogging = enabled;
        }

        /// <summary>Writes what is buffered to the trace file.</summary>
        public static void Flush()
        {
            lock (sync)
            {
                writer?.Flush();
            }
        }

        /// <summary>
        /// The compiler fills in the caller attributes at each call site, so the entry names the
        /// calling member, its source file and its line without the caller passing them.
        /// </summary>
        public static void WriteInfo(string message, string category = "", bool file = true, bool tagName = false,
            [CallerMemberName] string caller_name = "", [CallerFilePath] string callerfilepath = "", [CallerLineNumber] int callerlinenumber = 0,
            Color? color = null)
        {
            Write("Info", message, category, caller_name, callerfilepath, callerlinenumber);
        }

        public static void WriteWarning(string message, string category = "", bool file = true, bool tagName = false,
            [CallerMemberName] string caller_name = "", [CallerFilePath] string callerfilepath = "", [CallerLineNumber] int callerlinenumber = 0,
            bool throwException = false)
        {
            // The entry is written before the possible throw, so the file still has it when a
            // debugging session stops here.
            Write("Warning", message, category, caller_name, callerfilepath, callerlinenumber);

            // a warning that asks for an exception stops only a debugging session; a user's run goes on
            if (throwException && Debugger.IsAttached)
            {
                throw new InvalidOperationException(message);
            }
        }

        public static void WriteError(string message, string category = "", bool file = true,
            [CallerMemberName] string caller_name = "", [CallerFilePath] string callerfilepath = "", [CallerLineNumber] int callerlinenumber = 0)
        {
            Write("Error", message, category, caller_name, callerfilepath, callerlinenumber);
        }

        public static void WriteVerbose(string message, string category = "", bool file = true, bool tagName = false,
            [CallerMemberName] string caller_name = "", [CallerFilePath] string callerfilepath = "", [CallerLineNumber] int callerlinenumber = 0)
        {
            // With verbose logging off, the entry is dropped before Write does any formatting or
            // takes the lock.
            if (verboseLogging)
            {
                Write("Verbose", message, category, caller_name, callerfilepath, callerlinenumber);
            }
        }

        public static void WriteException(Exception exception, bool includeStackTrace = false,
            [CallerMemberName] string caller_name = "", [CallerFilePath] string callerfilepath = "", [CallerLineNumber] int callerlinenumber = 0)
        {
            // Without includeStackTrace only the exception's type and message are written, as
            // Describe builds them.
            Write("Error", Describe(exception, includeStackTrace), string.Empty, caller_name, callerfilepath, callerlinenumber);
        }

        public static void WriteExceptionAsInfo(Exception exception, bool includeStackTrace = false,
            [CallerMemberName] string caller_name = "", [CallerFilePath] string callerfilepath = "", [CallerLineNumber] int callerlinenumber = 0)
        {
            Write("Info", Describe(exception, includeStackTrace), string.Empty, caller_name, callerfilepath, callerlinenumber);
        }

        public static void WriteExceptionAsWarning(Exception exception, bool canSendMessageToUser = false,
            [CallerMemberName] string caller_name = "", [CallerFilePath] string callerfilepath = "", [CallerLineNumber] int callerlinenumber = 0)
        {
            // The stack trace is always included, unlike WriteException and WriteExceptionAsInfo,
            // where the caller chooses.
            Write("Warning", Describe(exception, true), string.Empty, caller_name, callerfilepath, callerlinenumber);
        }

        /// <summary>Writes bytes in hexadecimal (verbose logging only).</summary>
        public static void WriteBytes(ReadOnlySpan<byte> bytes, ByteLogPrefix prefix, string description = null,
            [CallerMemberName] string caller_name = "", [CallerFilePath] string callerfilepath = "", [CallerLineNumber] int callerlinenumber = 0)
        {
            // Returning here skips the hex formatting entirely when verbose logging is off.
            if (!verboseLogging)
            {
                return;
            }

            var text = new StringBuilder(prefix.ToString()).Append(':');
            foreach (var b in bytes)
            {
                // Each byte is written as two uppercase hex digits after a space. For example,
                // bytes 0x0A and 0xFF with prefix Tx and description "ack" give "Tx: 0A FF (ack)".
                text.Append(' ').Append(b.ToString("X2", CultureInfo.InvariantCulture));
            }

            if (!string.IsNullOrEmpty(description))
            {
                text.Append(" (").Append(description).Append(')');
            }

            Write("Verbose", text.ToString(), string.Empty, caller_name, callerfilepath, callerlinenumber);
        }

        private static string Describe(Exception exception, bool includeStackTrace)
        {
            if (exception == null)
            {
                // A null exception still produces an entry, with this placeholder text instead of
                // a description.
                return "(no exception)";
            }

            // Exception.ToString adds the stack trace and any inner exceptions. The short form
            // gives, for example, "System.InvalidOperationException: Busy".
            return includeStackTrace ? exception.ToString() : exception.GetType().FullName + ": " + exception.Message;
        }

        private static void Write(string level, string message, string category, string member, string file, int line)
        {
            // The line is built before the lock, so the lock is held only for the file work. For
            // example, category "Scope" and message "Started" give "<time> Info Scope: Started
            // [Run Program.cs:42]", with a null file path giving an empty file name.
            var entry = string.Format(CultureInfo.InvariantCulture, "{0:yyyy-MM-dd HH:mm:ss.fff} {1} {2}{3} [{4} {5}:{6}]",
                DateTime.Now, level, string.IsNullOrEmpty(category) ? string.Empty : category + ": ", message,
                member, Path.GetFileName(file ?? string.Empty), line);

            lock (sync)
            {
                try
                {
                    if (writer == null)
                    {
                        var name = TraceFileName;
                        // The folder is created first, because the FileStream constructor fails
                        // when the folder is missing.
                        Directory.CreateDirectory(Path.GetDirectoryName(name));
                        // Append mode keeps the entries of earlier runs. FileShare.ReadWrite lets
                        // other processes open the file while this writer holds it.
                        writer = new StreamWriter(new FileStream(name, FileMode.Append, FileAccess.Write, FileShare.ReadWrite), Encoding.UTF8);
                    }

                    writer.WriteLine(entry);
                    // Flushing after every line keeps the file complete up to the last entry, even
                    // if the process ends abruptly.
                    writer.Flush();
                }
                catch (IOException)
                {
                    // Only I/O and access errors are caught, and the entry is kept in debug
                    // output. Any other exception reaches the caller.
                    Debug.WriteLine(entry);
                }
                catch (UnauthorizedAccessException)
                {
                    Debug.WriteLine(entry);
                }
            }
        }
    }
}
