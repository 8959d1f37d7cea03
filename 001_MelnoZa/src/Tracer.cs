/*
 * Tracing stays off unless the "ApplicationTracing" resource parses as true, in which case
 * Initialize creates one shared SysmonReport that AddEntry appends to. AddEntry and Save do
 * nothing until Initialize has enabled tracing. Save reads the listener name from app settings,
 * uses it to pick both the file name and the writer, opens the output stream, and has the report
 * write itself through that writer before disposing it.
 */
using System.Text.RegularExpressions;

/// <summary>Allows for the use of trace sources.</summary>
internal static partial class DiagnosticLog
{
	public const string XmlName = "xml";
	public const string XmlFileExtension = ".xml";
	public const string SysmonName = "sysmon";
	public const string SysmonFileExtension = ".sysmon.txt";
	/// <summary>
	/// Receives the parsed "ApplicationTracing" flag.
	/// </summary>
	private static bool s_autoFlush;
	private static SysmonReport s_traceController;

	/// <summary>Constructs the trace file name.</summary>
	private static string ConstructTraceFileNameXml()
	{
		System.Runtime.CompilerServices.DefaultInterpolatedStringHandler handler = 
			new System.Runtime.CompilerServices.DefaultInterpolatedStringHandler(11, 2);
		// The name is "RvdTrace-", then the current local date as year-month-day, then the
		// extension.
		handler.AppendLiteral("RvdTrace-");
		handler.AppendFormatted<System.DateTime>(System.DateTime.Now, "yyyy-MM-dd");
		handler.AppendFormatted(XmlFileExtension);

		return handler.ToStringAndClear();
	}

	/// <summary>Constructs the trace file name.</summary>
	private static string ConstructTraceFileNameMonitor()
	{
		System.Runtime.CompilerServices.DefaultInterpolatedStringHandler handler = 
			new System.Runtime.CompilerServices.DefaultInterpolatedStringHandler(11, 2);
		handler.AppendLiteral("RvdTrace-");
		handler.AppendFormatted<System.DateTime>(System.DateTime.Now, "yyyy-MM-dd");
		handler.AppendFormatted(SysmonFileExtension);

		return handler.ToStringAndClear();
	}

	/// <summary>Starts tracing.</summary>
	public static void Initialize()
	{
		object value = ResourceLookup.GetResourceOrDefault("ApplicationTracing", null);
		// A missing resource gives null, which TryParse rejects, so tracing stays off; text such
		// as "True" or "false" parses regardless of case, and only true continues.
		if (!bool.TryParse(value?.ToString() ?? null, out s_autoFlush) || !s_autoFlush)
			return;

		s_traceController = new SysmonReport(
			Velbebex.Common.Preferences.ApplicationPaths.OemGuid,
			Velbebex.Common.Preferences.ApplicationPaths.OemGuid
		);
	}

	/// <summary>Adds an entry to the trace.</summary>
	public static void AddEntry(LogEntry entry)
	{
		if (s_traceController == null)
			return;

		s_traceController.GetEntries().Add(entry);
	}

	/// <summary>Writes the trace output file to disk.</summary>
	public static void Save()
	{
		if (s_traceController == null)
			return;

		// With no setting, the name "RvdTrace-dev" is not "RvdTraceXml", so the XML file name and
		// XmlReportWriter are chosen.
		string args = System.Configuration.ConfigurationManager.AppSettings[Velbebex.Common.Tracing.VelbebexTraceSource.TraceListenerArgs];
		if (args == null)
			args = "RvdTrace-dev";

		System.IO.FileStream fileStream = GetOutputStream(GetBaseTraceFileName(args));
		LogWriterBase traceListener = GetTraceListener(args, fileStream);

		try
		{
			// WriteTo appends a DefaultLogEntry before the writer emits every entry.
			s_traceController.WriteTo(traceListener);
		}
		finally
		{
			if (traceListener != null)
				traceListener.Dispose();
		}
	}

	/// <summary>Gets the trace file name for the trace listener.</summary>
	private static string GetBaseTraceFileName(string traceListenerName)
	{
		// "RvdTraceXml" selects the ".sysmon.txt" name, and any other value selects ".xml";
		// GetTraceListener pairs writers with the same test.
		return traceListenerName == "RvdTraceXml" ? ConstructTraceFileNameMonitor() : ConstructTraceFileNameXml();
	}

	/// <summary>Gets the output stream.</summary>
	/// <param name="fileName">Name of the trace file.</param>
	/// <returns>Returns file system stream.</returns>
	private static System.IO.FileStream GetOutputStream(string fileName)
	{
		string str = System.Configuration.ConfigurationManager.AppSettings[Velbebex.Common.Tracing.VelbebexTraceSource.TraceOutputDirectory];
		if (str != null)
		{
			// A value starting with a drive root such as "C:\" or with "//" is used as it is; any
			// other value is resolved against the executable directory.
			string directory = RootPathRegex().Match(str) != System.Text.RegularExpressions.Match.Empty ? str : System.IO.Path.Combine(Velbebex.Common.Preferences.ApplicationPaths.ExecutableDirectory, str);
			if (Velbebex.Common.Preferences.ApplicationPaths.VerifyPath(directory))
			{
				string path = System.IO.Path.Combine(directory, fileName);

				try
				{
					// FileMode.Create replaces any trace file already written that day, and
					// FileShare.Read still lets other processes read it.
					return new System.IO.FileStream(path, System.IO.FileMode.Create, System.IO.FileAccess.Write, System.IO.FileShare.Read);
				}
				catch (System.UnauthorizedAccessException) { }
			}
		}

		// Reached when the setting is absent, VerifyPath fails, or the directory refuses access.
		return Velbebex.Common.Preferences.ApplicationPaths.CreateLocalUserFile(fileName, null);
	}

	/// <summary>Gets the trace writer.</summary>
	/// <param name="traceListenerName">Name of the trace listener.</param>
	/// <param name="stream">The output stream.</param>
	/// <returns>Returns the trace writer.</returns>
	private static LogWriterBase GetTraceListener(string traceListenerName, System.IO.FileStream stream)
	{
		return traceListenerName == "RvdTraceXml" 
			? new LogFileWriter(stream) 
			: new XmlReportWriter(stream, System.Text.Encoding.UTF8);
	}

	/// <summary>
	/// Matches a drive letter followed by a backslash, or two forward slashes, at the start of the
	/// string.
	/// </summary>
	[GeneratedRegex("^(([a-zA-Z]:\\\\)|(//)).*")]
	private static partial Regex RootPathRegex();
}
