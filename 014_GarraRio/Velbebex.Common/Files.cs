/*
 * Maps the application's file types to their extensions and back, and sets up the shared options
 * of open and save dialogs. FileTypes.FromPath and FileExtensions.GetFileExtension both read the
 * one Extensions table, so a type that is in the enum but not in the table has no extension and is
 * never found from a path. FileDialogs fills an IFileDialog in steps: SetCommonOptions first, then
 * SetOpenOptions or SetSaveOptions, as the two template helpers do for opening.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace Velbebex.Helpers.Files
{
    /// <summary>The kinds of file the application opens and saves.</summary>
    public enum GarraRioFileType
    {
        /// <summary>
        /// Unknown is the first member and so the enum's default value, which FromPath returns when
        /// no extension matches.
        /// </summary>
        Unknown,
        PsData,
        PsSettings,
        Csv,
        Txt,
        Mat
    }

    public static class FileTypes
    {
        public static GarraRioFileType FromPath(string path)
        {
            // A null path becomes empty, and the extension is lowercased because the table holds
            // only lowercase extensions, so "Run.PSDATA" gives ".psdata" and then PsData.
            var extension = Path.GetExtension(path ?? string.Empty).ToLowerInvariant();
            // With no matching pair, FirstOrDefault yields a default pair whose Key is Unknown;
            // this covers paths without an extension and extensions such as ".mask" that the table
            // lacks.
            return CSV.FileExtensions.Extensions.FirstOrDefault(pair => pair.Value == extension).Key;
        }
    }
}

namespace Velbebex.Helpers.Files.CSV
{
    /// <summary>The file extension (with its dot) of each file type.</summary>
    public static class FileExtensions
    {
        /// <summary>
        /// Each extension includes its dot and is lowercase; Unknown has no entry.
        /// </summary>
        internal static readonly IReadOnlyDictionary<GarraRioFileType, string> Extensions = new Dictionary<GarraRioFileType, string>
        {
            [GarraRioFileType.PsData] = ".psdata",
            [GarraRioFileType.PsSettings] = ".pssettings",
            [GarraRioFileType.Csv] = ".csv",
            [GarraRioFileType.Txt] = ".txt",
            [GarraRioFileType.Mat] = ".mat"
        };

        public static string GetFileExtension(GarraRioFileType fileType)
        {
            // Unknown, or any type missing from the table, gives an empty string.
            return Extensions.TryGetValue(fileType, out var extension) ? extension : string.Empty;
        }
    }
}

namespace Velbebex.GarraRio.Gui
{
    using Velbebex.Common.Types.File;
    using Velbebex.Interfaces.UI;

    /// <summary>The options and filters that every open and save dialog of the application shares.</summary>
    public static class FileDialogs
    {
        public const string DataFilter = "GarraRio data files (*.psdata)|*.psdata";
        public const string SettingsFilter = "GarraRio settings files (*.pssettings)|*.pssettings";
        public const string CsvFilter = "CSV files (*.csv)|*.csv";
        public const string MaskFilter = "Mask files (*.mask)|*.mask";
        public const string SerialDecodingTemplateFilter = "Serial decoding templates (*.serialcfg)|*.serialcfg";
        public const string AllFilter = "All files (*.*)|*.*";

        /// <summary>
        /// A null title leaves the dialog's current title as it is.
        /// </summary>
        public static void SetCommonOptions(IFileDialog dialog, string title = null)
        {
            dialog.AddExtension = true;
            dialog.CheckPathExists = true;
            dialog.DereferenceLinks = true;
            dialog.RestoreDirectory = true;
            dialog.ValidateNames = true;
            if (title != null)
                dialog.Title = title;
        }

        /// <summary>
        ///     Sets an open dialog to existing files. <paramref name="filterOrExtension" /> is a filter
        ///     ("Text|*.txt"), an extension (".pssettings") that the dialog shows first, or null for the
        ///     application's data and settings files.
        /// </summary>
        public static void SetOpenOptions(IFileDialog dialog, string filterOrExtension)
        {
            dialog.CheckFileExists = true;
            // Null or empty offers the data and settings filters with an all-files fallback.
            if (string.IsNullOrEmpty(filterOrExtension))
            {
                dialog.Filter = string.Join("|", DataFilter, SettingsFilter, AllFilter);
                dialog.FilterIndex = 1;
            }
            else if (filterOrExtension.Contains('|'))
            {
                // A string containing '|' is taken as a complete filter and used unchanged.
                dialog.Filter = filterOrExtension;
                dialog.FilterIndex = 1;
            }
            else
            {
                // For example ".pssettings" gives the filter "*.pssettings|*.pssettings|All files
                // (*.*)|*.*", the pattern serving as its own description.
                dialog.DefaultExt = filterOrExtension;
                dialog.Filter = $"*{filterOrExtension}|*{filterOrExtension}|{AllFilter}";
                dialog.FilterIndex = 1;
            }
        }

        public static void SetOpenMasksTemplateOptions(IFileDialog dialog)
        {
            SetCommonOptions(dialog);
            // The joined filter contains '|', so SetOpenOptions uses it as given.
            SetOpenOptions(dialog, string.Join("|", MaskFilter, AllFilter));
        }

        public static void SetOpenSerialDecodingTemplateOptions(IFileDialog dialog)
        {
            SetCommonOptions(dialog);
            SetOpenOptions(dialog, string.Join("|", SerialDecodingTemplateFilter, AllFilter));
        }

        /// <summary>
        /// Does not apply SetCommonOptions itself.
        /// </summary>
        public static void SetSaveOptions(IFileDialog dialog, SaveFilters filters, string initialDirectory = null)
        {
            // Cleared so the user can name a file that does not exist yet.
            dialog.CheckFileExists = false;
            switch (filters)
            {
                case SaveFilters.garrario:
                    dialog.Filter = DataFilter;
                    dialog.DefaultExt = ".psdata";
                    break;
                case SaveFilters.ppcsv:
                case SaveFilters.Csv:
                    dialog.Filter = CsvFilter;
                    dialog.DefaultExt = ".csv";
                    break;
                default:
                    // Any other value offers all five saveable types, defaulting to the data
                    // extension.
                    dialog.Filter = string.Join("|", DataFilter, SettingsFilter, CsvFilter, "Text files (*.txt)|*.txt", "MATLAB files (*.mat)|*.mat");
                    dialog.DefaultExt = ".psdata";
                    break;
            }

            dialog.FilterIndex = 1;
            // A null or empty directory leaves the dialog's own initial directory.
            if (!string.IsNullOrEmpty(initialDirectory))
                dialog.InitialDirectory = initialDirectory;
        }
    }
}
