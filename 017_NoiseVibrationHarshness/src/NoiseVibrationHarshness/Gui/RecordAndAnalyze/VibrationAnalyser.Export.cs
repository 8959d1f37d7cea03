using System;
using System.IO;
using MelnoZa.Common;
using NoiseVibrationHarshness;
using NoiseVibrationHarshness.Gui.RecordAndAnalyze;
using NoiseVibrationHarshness.Properties;

/// <summary>
/// Handles .atfx exports
/// </summary>
internal sealed class AtfxFileExporter : FileExportSupport
{
    /// <summary>The extension of the host's saved data files (the file the exported data was read from).</summary>
    private const string HostDataFileExtension = ".sig";

    private readonly VibrationAnalyser vibrationAnalyser;
    private readonly IServiceProvider serviceProvider;

    /// <summary>
    /// Creates the exporter.
    /// </summary>
    /// <param name="serviceProvider">the service provider passed on to the export</param>
    /// <param name="vibrationAnalyser">the <see cref="VibrationAnalyser"/> that handles this export</param>
    public AtfxFileExporter(IServiceProvider serviceProvider, VibrationAnalyser vibrationAnalyser)
    {
        this.vibrationAnalyser = vibrationAnalyser;
        this.serviceProvider = serviceProvider;

        SupportedExportFormats.Add(new FileExportFormat(Resources.ATFX_file,
            Resources.AtfxExtensionWithFileSeparator));
    }

    /// <summary>
    /// Exports a file.
    /// </summary>
    /// <param name="filePath">file to export</param>
    /// <param name="format">export format</param>
    /// <param name="suppressQuestions">The export should suppress questions or not</param>
    public override void Export(string filePath, FileExportFormat format, bool suppressQuestions)
    {
        // Only the ATFX format registered in the constructor is handled; any other format returns
        // without exporting or reporting. The extension match ignores case under the current
        // culture.
        if (string.Equals(format.FileFormatExtension, Resources.AtfxExtensionWithFileSeparator,
            StringComparison.CurrentCultureIgnoreCase))
        {
            // The source is taken to sit beside the destination, differing only in extension:
            // "C:\data\run1.atfx" gives "C:\data\run1.sig". The source file need not exist at this
            // point.
            string sourcePath = Path.ChangeExtension(filePath,
                HostDataFileExtension);

            ExportAnalysis(filePath, sourcePath, suppressQuestions);
        }
    }

    /// <summary>
    /// Exports analysis results to an ATFX file.
    /// </summary>
    /// <param name="destinationPath">full path to file</param>
    /// <param name="sourcePath">optional name of file that the data was originally read from</param>
    /// <param name="suppressQuestions">The export should suppress questions or not</param>
    public void ExportAnalysis(string destinationPath, string sourcePath, bool suppressQuestions)
    {
        // Each export gets its own context, so no export state is carried between calls.
        AtfxExportContext worker = new AtfxExportContext(serviceProvider, suppressQuestions, vibrationAnalyser,
            destinationPath, sourcePath);

        worker.ExportAtfxWithFeedback();
    }
}
