using System;
using System.Collections.Generic;

/// <summary>
/// Holds the log entries to report.
/// </summary>
internal sealed class SysmonReport
{
	private readonly IList<LogEntry> _entries;

	/// <summary>
	/// Initializes a new instance of the <see cref="SysmonReport"/> class.
	/// </summary>
	public SysmonReport(string applicationId, string instanceId)
	{
		_entries = new List<LogEntry>();
		// The identity entry is added here, so it always comes before any entry added through
		// GetEntries.
		AddIdentityEntry(applicationId, instanceId);
	}

	/// <summary>
	/// Gets the log entries.
	/// </summary>
	public IList<LogEntry> GetEntries()
	{
		return _entries;
	}

	/// <summary>
	/// Writes the report using the specified writer.
	/// </summary>
	public void WriteTo(LogWriterBase writer)
	{
		ArgumentNullException.ThrowIfNull(writer);

		// Each call appends another DefaultLogEntry after all entries added so far, so it is
		// written last.
		GetEntries().Add(new DefaultLogEntry());
		writer.WriteReport(this);
	}

	/// <summary>
	/// Adds the entry that identifies the application version.
	/// </summary>
	private void AddIdentityEntry(string applicationId, string instanceId)
	{
		Version version = System.Reflection.Assembly.GetExecutingAssembly().GetName().Version;
		if (version == null)
			version = new Version(0, 0, 0, 0);

		GetEntries().Add(new IdentifiedLogEntry(version.ToString(), applicationId, instanceId));
	}
}
