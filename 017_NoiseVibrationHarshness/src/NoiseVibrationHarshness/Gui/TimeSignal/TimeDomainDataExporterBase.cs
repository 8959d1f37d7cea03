using Velbebex.Automotive;
using Velbebex.Collections.Generic;

namespace NoiseVibrationHarshness.Gui.TimeSignal;

/// <summary>
/// Handles the base functionality of a <see cref="ITimeDomainDataExporter"/>, including methods for incrementing and naming the output files.
/// </summary>
public abstract class TimeDomainDataExporterBase : ITimeDomainDataExporter
{
    /// <summary>
    /// Initialises a new instance of the <see cref="TimeDomainDataExporterBase"/> class.
    /// </summary>
    /// <param name="interfaceManager">The <see cref="InterfaceManager"/> that recorded the data being exported.</param>
    /// <param name="vibrationSettings">The <see cref="Settings.VibrationSettings"/> that are currently active.</param>
    protected TimeDomainDataExporterBase(InterfaceManager interfaceManager, Settings.VibrationSettings vibrationSettings)
    {
        this.InterfaceManager = interfaceManager;
        VibrationSettings = vibrationSettings;
    }

    /// <summary>
    /// Gets the file extension of the files this writes.
    /// </summary>
    public abstract string FileExtension { get; }

    /// <summary>
    /// Gets the <see cref="InterfaceManager"/> that recorded the data being exported.
    /// </summary>
    protected InterfaceManager InterfaceManager { get; }

    /// <summary>
    /// Gets the <see cref="VibrationSettings"/> that are currently active.
    /// </summary>
    // ReSharper disable once MemberCanBePrivate.Global
    protected Settings.VibrationSettings VibrationSettings { get; }

    /// <summary>
    /// Creates the file to export the data to and writes the recorded data to it.
    /// </summary>
    /// <param name="filename">The filename of the file to write to.</param>
    /// <param name="writeSubMessage">The delegate that is used to report progress updates.</param>
    /// <param name="cancellationToken">A cancellation token.</param>
    public abstract void CreateFile(string filename, Action<string> writeSubMessage, CancellationToken cancellationToken);

    /// <summary>
    /// Gets the first numbered file name, counting up from one, that is not contained in
    /// <paramref name="currentFilenames"/>.
    /// </summary>
    /// <param name="currentFilenames">A collection of the current file names in the directory of the resulting file.</param>
    /// <param name="fileExtension">The file extension of the file that the name will point to.</param>
    public static string GetNextValidFilename(IEnumerable<string> currentFilenames, string fileExtension)
    {
        // Numbering starts at one and is zero-padded to four digits, so the first candidate ends
        // in "_0001".
        int i = 1;
        string returnValue;
        //This loop is to ensure that if, for some reason, the list of current filenames is not in ascending order that
        //it will check to make sure there isn't an existing filename with the same value
        do
        {
            // The post-increment passes the current number, then advances it. An empty collection
            // returns the "_0001" name. Contains enumerates the collection again on every pass.
            returnValue = GetFilename(i++, fileExtension);
        } while (currentFilenames.Contains(returnValue));

        return returnValue;
    }

    /// <summary>
    /// Constructs a file name using the <paramref name="i"/> indicator as its number.
    /// </summary>
    /// <param name="i">The number to use in the filename.</param>
    /// <param name="fileExtension">The file extension of the file (including the '.').</param>
    public static string GetFilename(int i, string fileExtension) => $"NVH Vibration_{GetSaveDateString()}_{i:0000}{fileExtension}";

    /// <summary>
    /// Returns a string representing the current date and time in the form <c>yyyy-MM-dd_HH.mm</c>.
    /// </summary>
    /// <returns>The formatted date.</returns>
    public static string GetSaveDateString() =>
        DateTime.Now.ToString("yyyy-MM-dd_HH.mm", System.Globalization.CultureInfo.InvariantCulture);

    /// <summary>
    /// Returns the start and end indexes of the signal.
    /// </summary>
    /// <param name="signal">The signal to query.</param>
    /// <param name="startTime">The time to start from.</param>
    /// <param name="endTime">The time to stop at.</param>
    public static StartAndEndIndexes GetSignalStartAndEndIndexes(BrivaVik.Signals.Signal signal, double startTime, double endTime)
    {
        // Times before the first sample are clamped to the signal's first time.
        var leftMostTime = signal.ConvertX(0);
        if (leftMostTime > startTime)
        {
            startTime = leftMostTime;
        }

        // Times after the last sample (Length - 1) are clamped to the signal's last time.
        var rightMostTime = signal.ConvertX(signal.Length - 1);
        if (rightMostTime < endTime)
        {
            endTime = rightMostTime;
        }

        // The cast truncates toward zero, so 12.7 becomes 12.
        var startIndex = (int)signal.ConvertX(startTime);
        var endIndex = (int)signal.ConvertX(endTime);

        return new StartAndEndIndexes(startIndex, endIndex);
    }

    /// <summary>
    /// Gets a default value for the file name which is not already in use.
    /// </summary>
    /// <param name="directory">The directory to check the current name and extension.</param>
    public string GetNextValidFilename(string directory)
    {
        // A missing directory leaves this empty, so the result is the "_0001" name.
        IEnumerable<string> validFilenames = [];
        if (Directory.Exists(directory))
        {
            // Only top-level files with this prefix and this exporter's extension are considered.
            var filesInDirectory = Directory.GetFiles(directory, $"NVH Vibration_*{FileExtension}", SearchOption.TopDirectoryOnly);
            // GetFileName strips the directory, so the names match the form produced by
            // GetFilename.
            validFilenames = filesInDirectory.Select(Path.GetFileName).WhereNotNull();
        }

        return GetNextValidFilename(validFilenames, FileExtension);
    }
}
