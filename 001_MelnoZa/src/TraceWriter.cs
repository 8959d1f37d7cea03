using System;
using System.Linq;
using System.Text;

/// <summary>
/// Writes the entries of a <see cref="SysmonReport"/>.
/// </summary>
/// <remarks>Use this class to generate tracing in an XML format.</remarks>
internal sealed class XmlReportWriter : System.Xml.XmlTextWriter, LogWriterBase
{
	/// <summary>
	/// All output goes through _innerWriter; null marks the writer as closed, which makes Close and
	/// Flush no-ops.
	/// </summary>
	private System.Xml.XmlTextWriter _innerWriter;
	private readonly System.Threading.Lock _lock = new();

	private static readonly string s_mimeType = "text/xml";

	/// <summary>
	/// Initializes a new instance of the <see cref="XmlReportWriter"/> class.
	/// </summary>
	public XmlReportWriter(System.IO.Stream stream, Encoding encoding)
		: base(stream, encoding)
	{
		_innerWriter = new System.Xml.XmlTextWriter(stream, encoding);
		Initialize();
	}

	/// <summary>
	/// Initializes this instance.
	/// </summary>
	private void Initialize()
	{
		lock (_lock)
		{
			if (_innerWriter == null)
				return;

			_innerWriter.Indentation = 4;
			_innerWriter.Formatting = System.Xml.Formatting.Indented;
			// Writes standalone="yes". The root element opened here is ended in Close.
			_innerWriter.WriteStartDocument(true);
			_innerWriter.WriteStartElement("RvdDiag");
		}
	}

	/// <summary>
	/// Gets the content type of the output.
	/// </summary>
	public static string GetRootName()
	{
		return s_mimeType;
	}

	/// <summary>
	/// Writes the entries of the report and closes the writer.
	/// </summary>
	public void WriteReport(SysmonReport report)
	{
		ArgumentNullException.ThrowIfNull(report);

		if (_innerWriter == null)
			throw new InvalidOperationException("The writer has already been closed.");

		lock (_lock)
		{
			// ToList iterates over a copy, so adding to the report's list while writing cannot
			// break the enumeration.
			foreach (LogEntry entry in report.GetEntries().ToList())
				LogEntryXmlWriter.WriteXml(entry, _innerWriter);
		}

		// The writer closes after a single report, so a second WriteReport call throws
		// InvalidOperationException.
		Close();
	}

	/// <summary>
	/// When overridden in a derived class, closes the stream to which the <see cref="T:System.Xml.XmlWriter" /> is writing.
	/// </summary>
	public override void Close()
	{
		lock (_lock)
		{
			if (_innerWriter == null)
				return;

			_innerWriter.WriteEndElement();
			_innerWriter.Close();

			_innerWriter = null;
		}
	}

	/// <summary>
	/// When overridden in a derived class, flushes whatever is in the buffer to the underlying streams and also flushes the underlying stream.
	/// </summary>
	public override void Flush()
	{
		lock (_lock)
		{
			if (_innerWriter == null)
				return;

			_innerWriter.Flush();
		}
	}
}
