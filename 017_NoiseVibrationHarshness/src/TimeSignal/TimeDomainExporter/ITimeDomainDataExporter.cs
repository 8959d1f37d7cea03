/*
 * Contract for exporters that choose the next valid filename in a directory and write a file,
 * cancellably, reporting progress text.
 */
using System;
using System.Threading;

namespace NoiseVibrationHarshness.Gui.TimeSignal;

public interface ITimeDomainDataExporter
{
    public string FileExtension { get; }

    void CreateFile(string filename, Action<string> writeSubMessage, CancellationToken cancellationToken);
    string GetNextValidFilename(string directory);
}
