using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Threading;
using System.Windows.Forms;
using MelnoZa.Common;
using MelnoZa.Common.Interfaces;
using MelnoZa.Common.Options;
using MelnoZa.Common.Security;
using Velbebex.Common;
using Velbebex.Common.Dal.DeviceProbes;
using static Velbebex.Common.VehicleLibrary;

namespace MelnoZa;

/// <summary>The main window's members its other files call.</summary>
public partial class MainForm
{
	/// <summary>Feature naming the scope families the host opens (comma list: PS3000, PS4000, PS4000A).</summary>
	private const string ScopeFamiliesFeature = "ScopeFamilies";

	/// <summary>
	/// Reads which scope families are opened: those the features name in <see cref="ScopeFamiliesFeature"/>.
	/// </summary>
	private static void CheckModuleLicenses(out bool allowedVelbebex3000, out bool allowedVelbebex4000, out bool allowedVelbebex4000A)
	{
		// An empty list leaves all three families closed. Each flag needs only one matching name.
		var families = FeaturesLookup.GetInstance().GetFeatureList(ScopeFamiliesFeature, false).ToArray();
		// nameof ties each match to the driver class name, so renaming the class changes the name
		// looked for.
		allowedVelbebex3000 = families.Any(new ModelNumberFilter { targetName = nameof(Velbebex.Devices.PS3000) }.MatchesName);
		allowedVelbebex4000 = families.Any(new ModelNumberFilter { targetName = nameof(Velbebex.Devices.PS4000) }.MatchesName);
		allowedVelbebex4000A = families.Any(new ModelNumberFilter { targetName = nameof(Velbebex.Devices.PS4000A) }.MatchesName);
		Tracer.WriteInfo($"Scope families opened: PS3000 {allowedVelbebex3000}, PS4000 {allowedVelbebex4000}, PS4000A {allowedVelbebex4000A}.");
	}

	/// <summary>
	/// The VIN library: no VIN list ships with the host and nothing reads one, so the start only notes whether the
	/// user has one beside the vehicle library.
	/// </summary>
	private static void LoadVinLibrary()
	{
		// Only whether the file exists is logged; nothing is loaded from it.
		var path = Path.Combine(Velbebex.Common.Preferences.ApplicationPaths.LocalUserData, Constants.KeyVehicleVinLibraryFilename);
		Tracer.WriteInfo(File.Exists(path) ? "VIN library found: " + path : "No VIN library.");
	}

	/// <summary>Splits a comma or semicolon list into its trimmed, non-empty items.</summary>
	private static IEnumerable<string> SplitAndFilterTokens(string text)
	{
		// The delegates are made once and kept, so later calls don't build new ones from the
		// method groups.
		ProbeFilters.TrimTextCache ??= ProbeFilters.Instance.TrimText;
		ProbeFilters.IsNotEmptyTextCache ??= ProbeFilters.Instance.IsNotEmptyText;
		// ToArray runs the split and the filters now, rather than each time the caller enumerates.
		return text.Split(',', ';').Select(ProbeFilters.TrimTextCache).Where(ProbeFilters.IsNotEmptyTextCache).ToArray();
	}

	/// <summary>
	/// Returns a file name in <paramref name="directory"/> that no file has yet: <c>name.extension</c>, else <c>name (n).extension</c>.
	/// </summary>
	private string GetUniqueFileName(string directory, string name, string extension)
	{
		// Accepts "csv" or ".csv". Without the trim, ".csv" would give "name..csv".
		extension = extension.TrimStart('.');
		var fileName = name + "." + extension;
		// Counting starts at 2, so with report.csv and report (2).csv taken the result is report
		// (3).csv. A missing directory returns the plain name at once.
		for (var i = 2; Directory.Exists(directory) && File.Exists(Path.Combine(directory, fileName)); i++)
		{
			fileName = string.Format(CultureInfo.InvariantCulture, "{0} ({1}).{2}", name, i, extension);
		}

		return fileName;
	}

	/// <summary>Writes the common options (name and value) after the version block of a data file.</summary>
	private static void SaveOptions(BinaryWriter writer)
	{
		var options = Velbebex.SimpleIoC.Current.Resolve<ICommonOptions>();
		var values = new List<KeyValuePair<string, string>>();
		// Values that can't be turned into text are left out before anything is written, so the
		// count written next equals the number of pairs that follow.
		foreach (var key in options.Keys)
		{
			if (TryFormatOption(options.Option(key).Value, out var text))
			{
				values.Add(new KeyValuePair<string, string>(key, text));
			}
		}

		// The layout is an Int32 count, then each key and value as length-prefixed strings.
		// ReadOptions reads them back in this order.
		writer.Write(values.Count);
		foreach (var value in values)
		{
			writer.Write(value.Key);
			writer.Write(value.Value);
		}
	}

	/// <summary>Reads the common options a data file holds (see <see cref="SaveOptions"/>) into <paramref name="options"/>.</summary>
	private static void ReadOptions(BinaryReader reader, ICommonOptions options)
	{
		var count = reader.ReadInt32();
		for (var i = 0; i < count; i++)
		{
			var key = reader.ReadString();
			var text = reader.ReadString();
			// Both strings are read before an unknown key is skipped, which keeps the reader on
			// the next pair.
			if (!options.Contains(key))
			{
				continue;
			}

			var option = options.Option(key);
			try
			{
				switch (option)
				{
					case CarMakeOption:
						option.Value = Make.Parse(text);
						break;
					case CarModelOption:
						// The make is whatever the options hold at this point. A model therefore
						// parses against the file's make only if that make came earlier, and with
						// no make the model is cleared.
						option.Value = options.Option(OptionConstants.MetaData.CarMake).Value is Make make ? Model.Parse(make, text) : null;
						break;
					case StringOption:
						option.Value = text;
						break;
					case BoolOption:
						option.Value = bool.Parse(text);
						break;
					default:
						// A null value falls back to the default to learn the type. If both are
						// null, the option is left as it is.
						var current = option.Value ?? option.DefaultValue;
						if (current is Enum)
						{
							option.Value = Enum.Parse(current.GetType(), text);
						}
						else if (current is IConvertible)
						{
							// Invariant culture matches how TryFormatOption wrote the value, so
							// "1.5" reads back the same under any locale.
							option.Value = Convert.ChangeType(text, current.GetType(), CultureInfo.InvariantCulture);
						}

						break;
				}
			}
			catch (Exception ex) when (ex is FormatException || ex is ArgumentException || ex is InvalidCastException || ex is OverflowException)
			{
				// A value that doesn't parse is logged and skipped, so the remaining options still
				// load.
				Tracer.WriteWarning($"The option {key} of the file could not be read: {text}");
			}
		}
	}

	/// <summary>
	/// Returns false for values with no text form, and SaveOptions leaves those out. A null value
	/// is written as an empty string. Enum comes before IConvertible because enums are IConvertible
	/// too, and the name written here is what Enum.Parse reads back.
	/// </summary>
	private static bool TryFormatOption(object value, out string text)
	{
		switch (value)
		{
			case null:
				text = string.Empty;
				return true;
			case string s:
				text = s;
				return true;
			case Make make:
				text = make.ToString();
				return true;
			case Model model:
				text = model.ToString();
				return true;
			case Enum e:
				text = e.ToString();
				return true;
			case IConvertible convertible:
				text = convertible.ToString(CultureInfo.InvariantCulture);
				return true;
			default:
				text = null;
				return false;
		}
	}

	/// <summary>Appends the files the plug-in handed over (name and bytes) at the end of the data file.</summary>
	private static void WriteAppendedFiles(BinaryWriter binaryWriter, Stream stream, Dictionary<string, byte[]> filesToEmbed)
	{
		// Flush first, so bytes the BinaryWriter still holds reach the stream before the appended
		// files are written after them.
		binaryWriter.Flush();
		var appendedWriter = new AppendedFileDataWriter(stream);
		foreach (var file in filesToEmbed)
		{
			// Null content is stored as an empty file.
			using (var data = new MemoryStream(file.Value ?? Array.Empty<byte>()))
			{
				appendedWriter.AppendFile(file.Key, data);
			}
		}

		appendedWriter.FinishWriting(FinishWritingOptions.UsingMD5);
	}

	/// <summary>Loads the notes file named on the command line (<c>.NOTES=</c>) into the test notes.</summary>
	private static void LoadOptionsFromFile(string notesFile)
	{
		try
		{
			var options = Velbebex.SimpleIoC.Current.Resolve<ICommonOptions>();
			if (options.Contains(CommonOptions.Notes))
			{
				// The file's whole text replaces the notes. Nothing happens when there is no notes
				// option.
				options.Option(CommonOptions.Notes).Value = File.ReadAllText(notesFile);
			}
		}
		catch (Exception ex) when (ex is IOException || ex is UnauthorizedAccessException || ex is ArgumentException || ex is NotSupportedException)
		{
			Tracer.WriteWarning("The notes file could not be read: " + notesFile);
			Tracer.WriteExceptionAsWarning(ex, true);
		}
	}

	/// <summary>The test exception of <c>/ti</c>: thrown on a worker thread after a moment.</summary>
	private static void ThrowAfterDelay()
	{
		ProbeFilters.ThrowAfterDelayCache ??= ProbeFilters.Instance.ThrowAfterDelay;
		ProbeFilters.ThrowAfterDelayCache();
	}

	/// <summary>The test exception of <c>/t</c>: thrown on the user interface thread once the window is up.</summary>
	private void InvokeDelayedRefresh()
	{
		// BeginInvoke needs the window handle. This waits 600 ms, then polls every 100 ms until
		// the handle exists, and stops waiting once the form is disposed.
		Thread.Sleep(600);
		while (!IsHandleCreated && !IsDisposed)
		{
			Thread.Sleep(100);
		}

		ProbeFilters.ThrowNotImplementedCache ??= ProbeFilters.Instance.ThrowNotImplemented;
		BeginInvoke(new MethodInvoker(() =>
		{
			// handed to the user interface thread's exception handler, as Windows Forms does for a message handler (Mono drops it)
			try
			{
				ProbeFilters.ThrowNotImplementedCache();
			}
			catch (Exception ex)
			{
				Application.OnThreadException(ex);
			}
		}));
	}

	/// <summary>Enables the File menu's items the active test supports.</summary>
	private void OnFileMenuOpening(object sender, EventArgs e)
	{
		FileOpenItem.Enabled = plugIn != null && plugIn.LoadAndSaveSupported;                  // Save...
		FileSaveAsItem.Enabled = plugIn != null && plugIn.FileExportSupport.ExportSupported;   // Export...
		FileCloseItem.Enabled = plugIn != null && plugIn.PrintingSupported;                    // Print...
		FileExitItem.Enabled = plugIn != null && plugIn.PrintingSupported;                     // Print Preview...
	}

	/// <summary>Enables copying when the active test can copy to the clipboard.</summary>
	private void OnToolsMenuOpening(object sender, EventArgs e)
	{
		ToolsSubItem.Enabled = plugIn != null && plugIn.CopyToClipboardSupported;
	}

	/// <summary>Opens a data file dropped on the window (<see cref="OnDragEnter"/> accepts it).</summary>
	protected override void OnDragDrop(DragEventArgs drgevent)
	{
		base.OnDragDrop(drgevent);
		// Only a single dropped file is handled. A drop that OnDragEnter refused, or data that
		// isn't a file list, is ignored.
		if (drgevent.Effect == DragDropEffects.None || drgevent.Data?.GetData(DataFormats.FileDrop) is not string[] files || files.Length != 1)
		{
			return;
		}

		// Import extensions go to the raw import; any other file opens as if it were named on the
		// command line.
		if (IsImportExtension(Path.GetExtension(files[0])))
		{
			ImportRawFile(files[0]);
			return;
		}

		LoadFileFromCommandLine(new CommandLineParser(new[] { files[0] }));
	}
}

/// <summary>A copy of a set of probe statuses (each status is immutable).</summary>
internal static class ProbeStatusExtensions
{
	public static IDeviceProbeStatus[] DeepClone(this IDeviceProbeStatus[] statuses)
	{
		// Clone copies only the array, so both arrays hold the same status objects. A null array
		// gives null.
		return (IDeviceProbeStatus[])statuses?.Clone();
	}
}

/// <summary>The features that name the OEM's project data.</summary>
internal static class ProjectData
{
	/// <summary>Feature: the OEM whose tests are saved in per-classification folders (an <c>OemType</c> name).</summary>
	public const string ProjectFeature_Classification = "Classification";
}

/// <summary>The help file of the user's language beside the program (<c>pd.&lt;language&gt;.chm</c>, else the English one).</summary>
internal static class HelpFiles
{
	public static string GetHelpFilePath()
	{
		var directory = Velbebex.Common.Preferences.ApplicationPaths.ExecutableDirectory;
		// HelpFileName takes the two-letter UI language, such as "de". When that file is missing,
		// the default help file is used.
		var path = Path.Combine(directory, string.Format(CultureInfo.InvariantCulture, Constants.HelpFileName, Thread.CurrentThread.CurrentUICulture.TwoLetterISOLanguageName));
		return File.Exists(path) ? path : Path.Combine(directory, Constants.HelpFileNameDefault);
	}
}

/// <summary>The vehicle details form: where the vehicle id came from.</summary>
public partial class DetailsForm
{
	/// <summary>Gets a value indicating whether the vehicle id is the one read over OBD (now or in a loaded file).</summary>
	public bool VehicleIdCameFromObd
	{
		get
		{
			// A null, empty or blank id never counts as coming from OBD. The match ignores case,
			// and spaces around the stored id.
			var id = VehicleId?.Trim();
			return !string.IsNullOrEmpty(id)
				&& (string.Equals(id, VehicleIdFromCurrentlyAttachedObd, StringComparison.OrdinalIgnoreCase)
					|| string.Equals(id, VehicleIdFromPreviouslyAttachedObd, StringComparison.OrdinalIgnoreCase));
		}
	}
}
