/*
 * Provides shared state and file-naming helpers for data range exporters. Subclasses supply
 * FileExtension and CreateFile, and GetSignalIndexRange clamps a time window to a signal's
 * samples.
 */
using System.Diagnostics.CodeAnalysis;
using System.Globalization;
using System.Runtime.CompilerServices;
using NoiseVibrationHarshness.Settings;
using Velbebex.Collections.Generic;
using Velbebex.Numerics;
using BrivaVik.Signals;

namespace NoiseVibrationHarshness.DataRangeExporter;

public abstract class DataRangeExporterBase : IDataRangeExporter
{
    private readonly InterfaceManager _interfaceManager;
    private readonly VibrationSettings _vibrationSettings;

    protected DataRangeExporterBase(
        InterfaceManager interfaceManager,
        VibrationSettings vibrationSettings)
    {
        _interfaceManager = interfaceManager;
        _vibrationSettings = vibrationSettings;
    }

    protected InterfaceManager InterfaceManager => _interfaceManager;

    public abstract string FileExtension { get; }

    protected VibrationSettings VibrationSettings => _vibrationSettings;

    public abstract void CreateFile(
        string filename,
        Action<string> writeSubMessage,
        CancellationToken cancellationToken);


    /// <summary>
    /// Tries counters 1, 2, 3… until a name is not in currentFilenames. GetFilename rereads the
    /// clock on each try, so the timestamp can change between attempts.
    /// </summary>
    public static string GetNextValidFilename(
        IEnumerable<string> currentFilenames,
        string fileExtension)
    {
        int i = 1;
        string filename;

        do
        {
            filename = GetFilename(i++, fileExtension);
        } while (currentFilenames.Contains(filename));


        return filename;
    }

    public static string GetFilename(
        int i,
        string fileExtension)
    {
        // D3 pads the counter to at least three digits: 7 gives "007", and 1000 stays "1000".
        return $"Noise_And_Vibration_Record_{GetSaveDateString()}_{i:D3}{fileExtension}";
    }

    public static string GetSaveDateString()
    {
        // The invariant culture keeps the digits and separators fixed whatever the user's locale.
        // ff adds hundredths of a second.
        return DateTime.Now.ToString("yyyy-MM-dd-HH-mm-ss-ff", CultureInfo.InvariantCulture);
    }

    /// <summary>
    /// Clamps startTime and endTime to the times of the first and last samples, then converts them
    /// to sample indices. A window that extends past either end is cut down to the signal's own
    /// span.
    /// </summary>
    public static NumericRange<int> GetSignalIndexRange(Signal signal, double startTime, double endTime)
    {
        // Corrects for potential out of range issues
        double startTimeLimit = signal.ConvertX(0);
        if (startTimeLimit > startTime)
        {
            startTime = startTimeLimit;
        }

        double endTimeLimit = signal.ConvertX(signal.Length - 1);
        if (endTimeLimit < endTime)
        {
            endTime = endTimeLimit;
        }

        int startIndex = signal.ConvertX(startTime);
        int endIndex = signal.ConvertX(endTime);

        return new NumericRange<int>(startIndex, endIndex);
    }

    [SuppressMessage("ReSharper", "ReturnTypeCanBeEnumerable.Global")]
    public string GetNextValidFilename(string directory)
    {
        var currentFilenames = Array.Empty<string>() as IEnumerable<string>;
        // A missing directory leaves the list empty, so the first candidate with counter 001 is
        // returned.
        if (Directory.Exists(directory))
        {
            string[] filenames = Directory.GetFiles(directory, "Noise_And_Vibration_Record_*" + FileExtension);
            // Path.GetFileName strips the directory so the names match the bare names GetFilename
            // produces. WhereNotNull drops any null results.
            currentFilenames = filenames.Select(Path.GetFileName).WhereNotNull();
        }

        string filename = GetNextValidFilename(currentFilenames, FileExtension);

        return filename;
    }
}
