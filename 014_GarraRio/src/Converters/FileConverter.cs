/*
 * Loads a file into the application model, saves it back to the same path and reports whether
 * validation or saving failed. ConvertInBackground runs the work on a background thread through
 * the synchronizer and blocks for the result. Convert checks the file with IsValidFile, then calls
 * Process, which starts an asynchronous save and waits on an event that the save callback signals.
 * Each step writes a verbose trace line tagged with the tool's name.
 */
namespace Converters;

sealed class FileConverter {
    public enum ConversionResult {
        Succeeded,
        ValidationFailed,
        SaveFailed
    }

    const string Name = "Command Line File Conversion Tool";

    internal ConversionResult ConvertInBackground(string filePath, PPS.Application applicationModel, bool readOnly, bool forceMaximumCompression) {
        ConversionResult status;
        var ipcSync = Velbebex.MVVM.IoC.VelbebexIoC.Default.Resolve<Velbebex.MVVM.Interfaces.ISynchronizer>();
        // Result blocks the caller until the background conversion finishes, so the method is
        // synchronous despite the background dispatch.
        status = ipcSync.InvokeInBackgroundAsync(() => Convert(filePath, applicationModel, readOnly, forceMaximumCompression)).Result;
        Log($"{StringTable.GetString(23862)}{status}");
        return status;
    }

    ///<param name="filePath">The file to load and save.</param>
    ///<param name="applicationModel">Root of the Application model.</param>
    ///<param name="readOnly">Whether the file is saved as read-only.</param>
    ///<param name="forceMaximumCompression">Whether the file is saved with the strongest compression.</param>
    ///<returns>The outcome of the conversion.</returns>
    ConversionResult Convert(string filePath, PPS.Application applicationModel, bool readOnly, bool forceMaximumCompression) {
        Log($"Request to load file: {filePath}");
        if(!IsValidFile(filePath, applicationModel)) return ConversionResult.ValidationFailed;
        return !Process(filePath, applicationModel, readOnly, forceMaximumCompression) ? ConversionResult.SaveFailed : ConversionResult.Succeeded;
    }

    static bool IsValidFile(string filePath, PPS.Application applicationModel) {
        var loadFile = applicationModel.UserSettings.Auto_UserSettings;
        Log("Attempting to load file to check validity…");
        Velbebex.Helpers.Files.GarraRioFileType fileType = default;
        // The check returns false only when LoadFile reports true and a current machine exists
        // afterwards. Every other outcome, including LoadFile returning false, counts as valid.
        if(loadFile.LoadFile(Velbebex.GarraRio.Reactive.SaveLoad.LoadFileSettings.CreateFromProgressAndUserPaths(filePath, true, false), ref fileType, false)) {
            if(applicationModel.CurrentMachine != null) {
                Log("Unknown file type – aborting.");
                return false;
            }
            else Log("Loaded for progress expectations.");
        }
        else Log("Loaded file with user interface interactions.");
        return true;
    }

    bool Process(string filePath, PPS.Application applicationModel, bool readOnly, bool forceMaximumCompression) {
        var timeout = System.TimeSpan.FromMinutes(10);
        var savedSuccessfully = false;
        // The saved file is read-only if either the user setting or the readOnly argument asks for
        // it.
        var saveAsReadOnly = applicationModel.UserSettings.SaveAsReadOnly.CurrentValue;
        var autoResetEventCompleted = new System.Threading.AutoResetEvent(false);
        // The cast expects the loaded machine to be a ScopeMachine, whose measurement
        // configuration supplies the buffer count.
        var machine = (PPS.ScopeMachine)applicationModel.CurrentMachine;

        // Requests every source buffer, so a SourceCount of 4 gives indices 0 to 3. The last-path
        // setting and the recent-files list are left untouched.
        var sfs = new Velbebex.GarraRio.Reactive.SaveProcess.FileSaveOptions() {
            FileGuid = System.Guid.Empty,
            ReadOnly = saveAsReadOnly | readOnly,
            SetLastFilePath = false,
            PushToRecentFiles = false,
            RequestedBuffers = new PPS.BufferIdRange(System.Linq.Enumerable.Range(0, machine.GarrarioMeasurementSystemConfiguration.SourceCount), machine.GarrarioMeasurementSystemConfiguration),
            SavedCallback = success => {
                // The flag is written before the event is set, so the waiting thread sees the
                // final outcome once WaitOne returns.
                savedSuccessfully = success;
                autoResetEventCompleted.Set();
            },
            ReportProgress = true
        };
        if(forceMaximumCompression) {
            sfs.CompressionType = Velbebex.Common.BinaryData.CompressionSettings.AlgorithmForMaximumCompression;
            sfs.CompressionLevel = Velbebex.Common.BinaryData.CompressionSettings.LevelForMaximumCompression;
        }
        else {
            sfs.CompressionType = Velbebex.Common.BinaryData.CompressionSettings.SaveCompressionAlgorithm;
            sfs.CompressionLevel = Velbebex.Common.BinaryData.CompressionSettings.SaveCompressionLevel;
        }

        var saveProcess = applicationModel.UserSettings.SessionSaveAndUploadProcess;
        Log($"Saving to disk (with {machine.GarrarioMeasurementSystemConfiguration.SourceCount} buffers)…");
        saveProcess.Save(filePath, sfs);
        Log("Waiting for save process to complete…");
        // Waits at most 10 minutes. On timeout it logs "Unsaved 600s after initiation." and
        // returns false, even if the save completes later.
        if(autoResetEventCompleted.WaitOne(timeout)) {
            if(!savedSuccessfully) {
                Log(StringTable.GetString(23135));
                return false;
            }
            Log(StringTable.GetString(23054));
        }
        else {
            Log($"Unsaved {timeout.TotalSeconds}s after initiation.");
            return false;
        }
        return true;
    }

    static void Log(string line) => Velbebex.Common.Types.Tracer.ReactiveTracer.WriteLine(System.Diagnostics.TraceLevel.Verbose, $"({Name}) " + line);

    public override string ToString() => StringTable.GetString(21906);
}
