/*
 * Exports data to a file. GetNextValidFilename proposes a name within a directory, and CreateFile
 * writes the file, passing status text to writeSubMessage.
 */
using System;
using System.Threading;

namespace NoiseVibrationHarshness.DataRangeExporter;

public interface IDataRangeExporter
{
    string FileExtension { get; }

    void CreateFile(string filename, Action<string> writeSubMessage, CancellationToken cancellationToken);

    string GetNextValidFilename(string directory);
}
