/*
 * Builds diagnostic log entries, writes them as one-line XML-like records to a log file, and hands
 * the finished log files to a TCP listener on the loopback address. Each LogEntry subclass fixes
 * an action and a set of key/value attributes, and LogFormat turns an entry into a version 2.0
 * logEntry line. LogFileWriter writes every entry of a report through its stream, and its Dispose
 * sends every *.xlg file in that stream's directory through FileSender. FileSender deletes a file
 * only after the listener answers with the expected two bytes. LogEntryXmlWriter renders the same
 * entries as XML elements through an XmlTextWriter instead.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Text.RegularExpressions;
using System.Xml;
using MelnoZa;
using HellCat.SystemMonitor;
using Velbebex.Common;

/// <summary>
/// Shared constants and string helpers for the single-line record format, where an action and its
/// attributes are joined with pipe separators.
/// </summary>
internal static class LogFormat
{
    public const string SchemaVersion12 = "1.2";
    public const string SchemaVersion20 = "2.0";
    public const string TimestampFormat = "yyyy-MM-dd HH:mm:ss.ffffff";
    public const string FieldSeparator = ";";
    public const string PipeSeparator = "|";
    public const string LineBreak = "\r\n";
    public const string ActivityLabel = "Activity";
    public const string DeviceVariantLabel = "Device Variant";
    public const string DeviceSerialLabel = "Device Serial";
    public const string RunningLabel = "Running";
    public const string SourceTag = "XENTRYscopeNVH";

    /// <summary>
    /// Escapes ampersands and drops angle brackets, so a value cannot open or close a tag inside
    /// the record; null throws ArgumentNullException.
    /// </summary>
    public static string Sanitize(string value)
    {
        ArgumentNullException.ThrowIfNull(value);

        return value
            .Replace("&", "&amp;", StringComparison.Ordinal)
            .Replace("<", string.Empty, StringComparison.Ordinal)
            .Replace(">", string.Empty, StringComparison.Ordinal);
    }

    public static string ShortenKey(string name)
    {
        return Clip(name, 32);
    }

    public static string ShortenValue(string value)
    {
        return Clip(value, 64);
    }

    /// <summary>
    /// Produces "Action|key=value|key=value", for example "Start" with {name=abc} gives
    /// "Start|name=abc", and an empty dictionary gives just "Start" with no trailing pipe.
    /// </summary>
    public static string FormatWithAttributes(string value, IReadOnlyDictionary<string, string> list)
    {
        var attributes = list.ToList();
        // Keys and values are each sanitized and then clipped to 64 characters, so a null
        // attribute value throws here through Sanitize.
        Func<KeyValuePair<string, string>, string> selector = x => ShortenValue(Sanitize(x.Key)) + "=" + ShortenValue(Sanitize(x.Value));

        var join = string.Join(PipeSeparator, attributes.Select(selector));

        // The action name is clipped to 32 characters but is not sanitized.
        return ShortenKey(value) + (join.Length > 0 ? PipeSeparator + join : string.Empty);
    }

    public static string FormatTimestamp(DateTime value)
    {
        return value.ToString(TimestampFormat, CultureInfo.InvariantCulture);
    }

    /// <summary>
    /// Wraps the formatted action in a version 2.0 logEntry element whose time attribute uses the
    /// invariant-culture microsecond format.
    /// </summary>
    public static string FormatEntry(LogEntry entry)
    {
        ArgumentNullException.ThrowIfNull(entry);

        return "<logEntry version=\"" + SchemaVersion20 + "\" time=\"" + FormatTimestamp(entry.GetTimestamp()) + "\">" +
               "<action>" +
               FormatWithAttributes(entry.GetAction().ToString("G"), entry.GetAttributes()) +
               "</action></logEntry>";
    }

    /// <summary>
    /// Puts content inside a version 1.2 logEntry element and rewrites any nested version 2.0
    /// opening tags to 1.2.
    /// </summary>
    public static string WrapQuoted(string content)
    {
        ArgumentNullException.ThrowIfNull(content);

        return @"<logEntry version=""" + SchemaVersion12 + @""">" + content.Replace(
            @"<logEntry version=""" + SchemaVersion20 + @""">",
            "<logEntry version=\"" + SchemaVersion12 + "\">",
            StringComparison.Ordinal) + "</logEntry>";
    }

    /// <summary>
    /// Returns the first length characters, or the whole string if it is shorter, and an empty
    /// string for null; a 40-character name passed to ShortenKey keeps its first 32.
    /// </summary>
    private static string Clip(string value, int length)
    {
        return value?.Substring(0, Math.Min(length, value.Length)) ?? string.Empty;
    }
}

internal static class EntryWriting
{
    /// <summary>
    /// Writes one formatted entry followed by CRLF; a null entry or writer is ignored without
    /// output.
    /// </summary>
    public static void WriteTo(this LogEntry entry, StreamWriter writer)
    {
        if (entry == null || writer == null)
        {
            return;
        }

        string line = LogFormat.FormatEntry(entry) + LogFormat.LineBreak;
        writer.Write(line);
    }
}

/// <summary>
/// Delivers log files to a local TCP listener and removes each one the listener acknowledges.
/// </summary>
internal static class FileSender
{
    private const string LoopbackAddress = "127.0.0.1";
    /// <summary>
    /// The acknowledgement the listener must send back; its characters are cast to bytes, giving a
    /// two-byte pattern.
    /// </summary>
    private const string ServerResponse = "OK";

    /// <summary>
    /// Does nothing if the directory is missing or holds no *.xlg files in its top level.
    /// </summary>
    public static void SendDirectory(string path)
    {
        if (!Directory.Exists(path))
        {
            return;
        }

        string[] files = Directory.GetFiles(path, "*.xlg", SearchOption.TopDirectoryOnly);

        if (files.Length == 0)
        {
            return;
        }

        SendLogsInternal(files);
    }

    /// <summary>
    /// Uses one connection for the whole batch, sending a UTF-8 encoded, 1.2-wrapped string for
    /// each file and waiting for a reply before the next.
    /// </summary>
    private static void SendLogsInternal(IEnumerable<string> files)
    {
        if (!IPAddress.TryParse(LoopbackAddress, out _))
        {
            return;
        }

        var encoding = new UTF8Encoding();
        byte[] response = ServerResponse.ToCharArray().Select(x => (byte)x).ToArray();
        var buffer = new byte[response.Length];

        try
        {
            // A 5000 ms receive timeout makes a silent listener raise SocketException, which ends
            // the batch and leaves the remaining files in place.
            var connectionSocket = new Socket(AddressFamily.InterNetwork, SocketType.Stream, ProtocolType.Tcp)
            {
                ReceiveTimeout = 5000
            };
            // The port comes from NetworkManager.port.
            var endPoint = new IPEndPoint(IPAddress.Parse(LoopbackAddress), NetworkManager.port);

            connectionSocket.Connect(endPoint);

            foreach (string file in files)
            {
                // Stops sending once the socket reports it is no longer connected.
                if (!connectionSocket.Connected)
                {
                    break;
                }

                byte[] lineBytes = encoding.GetBytes(LogFormat.WrapQuoted(file));
                var isAgreed = true;

                connectionSocket.Send(lineBytes);

                int index = 0;

                // The buffer holds only as many bytes as the acknowledgement, so a shorter reply
                // leaves this file in place and moves on.
                if (connectionSocket.Receive(buffer) < response.Length)
                {
                    continue;
                }

                // Compares byte by byte and stops at the first mismatch; only a full match deletes
                // the file.
                while (index < response.Length && isAgreed)
                {
                    isAgreed = response[index] == buffer[index];
                    index++;
                }

                if (isAgreed)
                {
                    DeleteFile(file);
                }
            }

            // Reached only when every file has been handled; an exception skips this shutdown and
            // goes to the empty catch blocks.
            connectionSocket.Shutdown(SocketShutdown.Both);
            connectionSocket.Close();
            connectionSocket.Dispose();
        }
        catch (SocketException)
        {
        }
        catch (IOException)
        {
        }
    }

    /// <summary>
    /// A file already gone is skipped, and a permission failure is ignored, leaving the file for a
    /// later run.
    /// </summary>
    private static void DeleteFile(string file)
    {
        if (!File.Exists(file))
        {
            return;
        }

        // An IOException from File.Delete is not caught here and ends the batch through the
        // caller's IOException handler.
        try
        {
            File.Delete(file);
        }
        catch (UnauthorizedAccessException)
        {
        }
    }
}

/// <summary>
/// Writes a report to a given file stream, and on disposal sends the log files that sit next to
/// that stream's file.
/// </summary>
internal sealed class LogFileWriter : LogWriterBase, IDisposable
{
    private readonly FileStream sourceStream;
    private readonly string? destinationFilePath;

    public LogFileWriter(FileStream source)
    {
        ArgumentNullException.ThrowIfNull(source);

        sourceStream = source;
        // Null when the stream's file name has no directory part, in which case Dispose sends
        // nothing.
        destinationFilePath = Path.GetDirectoryName(sourceStream.Name);
    }

    /// <summary>
    /// Disposing the StreamWriter at the end also closes sourceStream, so this can be called once
    /// per writer.
    /// </summary>
    public void WriteReport(SysmonReport entries)
    {
        ArgumentNullException.ThrowIfNull(entries);

        using var writer = new StreamWriter(sourceStream);

        foreach (LogEntry entry in entries.GetEntries())
        {
            entry.WriteTo(writer);
        }

        writer.Flush();
    }

    /// <summary>
    /// Only triggers the upload; it does not close sourceStream.
    /// </summary>
    public void Dispose()
    {
        if (destinationFilePath != null)
        {
            FileSender.SendDirectory(destinationFilePath);
        }
    }
}

/// <summary>
/// Base for all entries: holds the action, the construction time and an attribute dictionary that
/// subclasses fill through GetMutableAttributes.
/// </summary>
internal abstract class LogEntry
{
    public static readonly string TimeFormat;
    public static readonly string TimestampAttribute;
    public static readonly string VariantKey;
    public static readonly string SerialKey;
    public static readonly string StateKey;
    public static readonly string ExceptionTypeKey;
    public static readonly string MessageKey;
    public static readonly string StackTraceKey;
    public static readonly string RunKey;
    public static readonly string ResultKey;
    public static readonly string DescriptionKey;
    public static readonly string IdKey;
    public static readonly string NameKey;
    private static readonly string namePrefix;
    private static readonly string variantPrefix;
    private static readonly string serialPrefix;

    private LogEntryAction action;
    private readonly IReadOnlyDictionary<string, string> attributes;

    private readonly Dictionary<string, string> mutableAttributes;

    /// <summary>
    /// Captured once when the entry is created, in local time.
    /// </summary>
    private readonly DateTime time = DateTime.Now;

    protected LogEntry(LogEntryAction action, Dictionary<string, string>? attributes = null)
    {
        SetAction(action);
        // Copies the caller's dictionary, so later changes to it do not reach the entry.
        mutableAttributes = attributes == null ? [] : new Dictionary<string, string>(attributes);
        // A read-only view over the same dictionary, so attributes a subclass adds after this line
        // still appear through GetAttributes.
        this.attributes = new ReadOnlyDictionary<string, string>(GetMutableAttributes());
    }

    public static string SerialPrefix()
    {
        return serialPrefix;
    }
    public static string VariantPrefix()
    {
        return variantPrefix;
    }

    public static string NamePrefix()
    {
        return namePrefix;
    }

    public DateTime GetTimestamp()
    {
        return time;
    }

    public LogEntryAction GetAction()
    {
        return action;
    }

    private void SetAction(LogEntryAction action)
    {
        this.action = action;
    }

    public IReadOnlyDictionary<string, string> GetAttributes()
    {
        return attributes;
    }

    protected Dictionary<string, string> GetMutableAttributes()
    {
        return mutableAttributes;
    }

    /// <summary>
    /// Assigns all key names before any entry is used; the three prefixes are the matching keys
    /// with a leading underscore, such as "_name".
    /// </summary>
    static LogEntry()
    {
        TimeFormat = LogFormat.TimestampFormat;
        TimestampAttribute = "time";
        VariantKey = "deviceVariant";
        SerialKey = "deviceSerial";
        StateKey = "state";
        ExceptionTypeKey = "Activity=\"ApplicationException\"";
        MessageKey = "message";
        StackTraceKey = "stackTrace";
        RunKey = "run";
        ResultKey = "result";
        DescriptionKey = "description";
        IdKey = "id";
        NameKey = "name";
        namePrefix = "_" + NameKey;
        variantPrefix = "_" + VariantKey;
        serialPrefix = "_" + SerialKey;
    }
}

internal static class LogEntryXmlWriter
{
    /// <summary>
    /// Writes the entry as an element named after its action, with a time attribute and the
    /// attributes as text lines.
    /// </summary>
    public static void WriteXml(this LogEntry entry, XmlTextWriter writer)
    {
        if (entry == null || writer == null)
        {
            return;
        }

        string timestamp = entry.GetTimestamp().ToString(LogEntry.TimeFormat, CultureInfo.InvariantCulture);
        string action = entry.GetAction().ToString();
        string value;

        // Exception entries get their stack trace lines written without keys; every other action
        // writes key=value lines.
        switch (entry.GetAction())
        {
            case LogEntryAction.Exception:
                {
                    value = GetActivityInfo(entry);

                    break;
                }
            default:
                {
                    value = GetAttributesInfo(entry);

                    break;
                }
        }

        writer.WriteStartElement(action);
        writer.WriteAttributeString(LogEntry.TimestampAttribute, timestamp);

        writer.WriteString(value);
        writer.WriteEndElement();
    }

    private static string GetAttributesInfo(LogEntry entry)
    {
        var builder = new StringBuilder();

        foreach (KeyValuePair<string, string> attribute in entry.GetAttributes())
        {
            _ = builder.AppendLine(KeyValuePair(attribute));
        }

        return builder.ToString();
    }

    private static string GetActivityInfo(LogEntry entry)
    {
        var builder = new StringBuilder();

        foreach (KeyValuePair<string, string> attribute in entry.GetAttributes())
        {
            // Matches the numbered keys ExceptionLogEntry creates, such as "stackTrace 1" and
            // "stackTrace12".
            if (attribute.Key.StartsWith(LogEntry.StackTraceKey, StringComparison.Ordinal))
            {
                _ = builder.AppendLine(attribute.Value);
            }
            else
            {
                _ = builder.AppendLine(KeyValuePair(attribute));
            }
        }

        return builder.ToString();
    }

    private static string KeyValuePair(KeyValuePair<string, string> keyValuePair)
    {
        return keyValuePair.Key + "=" + keyValuePair.Value;
    }
}

internal sealed class DefaultLogEntry : LogEntry
{
    /// <summary>
    /// A Start entry with no attributes.
    /// </summary>
    public DefaultLogEntry()
        : base(LogEntryAction.Start)
    {
    }
}

internal sealed partial class ExceptionLogEntry : LogEntry
{
    /// <summary>
    /// Stores the exception type name, the message, and one numbered attribute per stack trace
    /// line.
    /// </summary>
    public ExceptionLogEntry(Exception exception)
        : base(LogEntryAction.Exception)
    {
        // A null exception leaves an Exception entry with no attributes.
        if (exception == null)
        {
            return;
        }

        GetMutableAttributes().Add(LogEntry.ExceptionTypeKey, exception.GetType().Name);

        if (exception.Message != null)
        {
            GetMutableAttributes().Add(LogEntry.MessageKey, exception.Message);
        }

        if (exception.StackTrace == null)
        {
            return;
        }

        var lineCount = 0;
        // Splits on CRLF, CR or LF; a trailing line break yields a final empty line that still
        // gets its own key.
        string[] tokens = NewLineRegex().Split(exception.StackTrace);

        for (var index = 0; index < tokens.Length; index++)
        {
            string line = tokens[index];
            string key;

            lineCount++;
            // The count is left-padded to two characters, giving "stackTrace 1" through
            // "stackTrace 9", then "stackTrace10"; keys stay unique, so Add does not throw on
            // duplicates.
            key = LogEntry.StackTraceKey + lineCount.ToString().PadLeft(2);
            GetMutableAttributes().Add(key, line);
        }
    }

    [GeneratedRegex("\r\n|\r|\n")]
    private static partial Regex NewLineRegex();
}

internal sealed class PlainLogEntry : LogEntry
{
    /// <summary>
    /// An Exit entry with no attributes.
    /// </summary>
    public PlainLogEntry()
        : base(LogEntryAction.Exit)
    {
    }
}

internal sealed class IdentifiedLogEntry : LogEntry
{
    /// <summary>
    /// An Info entry with name, description and id; a null argument is accepted here but makes
    /// FormatEntry throw when the value is sanitized.
    /// </summary>
    public IdentifiedLogEntry(string name, string description, string id)
        : base(LogEntryAction.Info, new Dictionary<string, string>{
            {
                LogEntry.NameKey,
                name
            },
            {
                LogEntry.DescriptionKey,
                description
            },
            {
                LogEntry.IdKey,
                id
            }
        })
    {
    }
}

internal sealed class ActivityLogEntry : LogEntry
{
    /// <summary>
    /// A Connection entry recording device variant, serial and state, which follow the same null
    /// rule as IdentifiedLogEntry.
    /// </summary>
    public ActivityLogEntry(string variant, string serial, string state)
        : base(LogEntryAction.Connection, new Dictionary<string, string>{
            {
                LogEntry.VariantKey,
                variant
            },
            {
                LogEntry.SerialKey,
                serial
            },
            {
                LogEntry.StateKey,
                state
            }
        })
    {
    }
}
