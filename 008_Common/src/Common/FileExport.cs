/*
 * Base for file export: subclasses fill SupportedExportFormats and override Export, and callers
 * turn the list into a save-dialog filter.
 */
namespace MelnoZa.Common;

public record FileExportFormat(string FileFormatDescription, string FileFormatExtension);

public class FileExportSupport
{
	public bool ExportSupported => SupportedExportFormats.Count > 0;
	protected List<FileExportFormat> SupportedExportFormats { get; set; } = [];

	public virtual void Export(string filename, FileExportFormat fileExportFormat, bool runningAsCommandLineApplication)
	{
	}

	public string GetSaveDialogFilter()
	{
		var builder = new System.Text.StringBuilder();
		var lastIndex = SupportedExportFormats.Count - 1;
		// Formats ("CSV", ".csv") and ("Text", ".txt") give "CSV|*.csv|Text|*.txt"; an empty list
		// gives an empty string.
		for (int index = 0; index <= lastIndex; index++)
		{
			var format = SupportedExportFormats[index];
			builder.Append(format.FileFormatDescription);
			builder.Append("|*");
			builder.Append(format.FileFormatExtension);
			if (lastIndex == index)
			{
				continue;
			}

			builder.Append("|");
		}

		return builder.ToString();
	}

	public IList<FileExportFormat> GetFileExportFormats()
	{
		// Returns the list itself, so items added through it change ExportSupported.
		return SupportedExportFormats;
	}
}
