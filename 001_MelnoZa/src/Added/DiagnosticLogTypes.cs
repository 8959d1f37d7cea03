using System;

/// <summary>Writes the entries of a <see cref="SysmonReport"/> (the diagnostic log saved on exit).</summary>
internal interface LogWriterBase : IDisposable
{
	/// <summary>Writes every entry of <paramref name="report"/>.</summary>
	void WriteReport(SysmonReport report);
}

/// <summary>What a diagnostic log entry records.</summary>
internal enum LogEntryAction
{
	/// <summary>The log was written (last entry).</summary>
	Start,

	/// <summary>The program's identity and version (first entry).</summary>
	Info,

	/// <summary>A scope was connected.</summary>
	Connection,

	/// <summary>No scope was found.</summary>
	Exit,

	/// <summary>An exception.</summary>
	Exception,
}

namespace HellCat.SystemMonitor
{
	/// <summary>The local system monitor that collects the diagnostic log files (*.xlg).</summary>
	internal static class NetworkManager
	{
		/// <summary>Its TCP port on this machine.</summary>
		public const int port = 48215;
	}
}

namespace Velbebex.Common.Tracing
{
	/// <summary>The names the diagnostic log is configured and traced by.</summary>
	internal static class VelbebexTraceSource
	{
		/// <summary>AppSettings key: the writer of the diagnostic log ("RvdTraceXml": the *.sysmon.txt entry lines, else XML).</summary>
		public const string TraceListenerArgs = "TraceListenerArgs";

		/// <summary>AppSettings key: the folder of the diagnostic log (relative to the program, or rooted).</summary>
		public const string TraceOutputDirectory = "TraceOutputDirectory";

		/// <summary>Traced when a resource the log reads is missing.</summary>
		public const string ErrorMissingResource = "A resource of the diagnostic log is missing.";

		/// <summary>The caller fields of a first-priority trace record.</summary>
		public static class RecordTraceEventPriority1
		{
			public const string EventType = "DiagnosticLog";
			public const string TraceId = "ResourceLookup";
		}
	}
}
