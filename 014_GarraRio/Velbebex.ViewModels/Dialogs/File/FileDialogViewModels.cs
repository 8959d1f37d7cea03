using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;

using Velbebex.Common.Types.File;
using Velbebex.Helpers.Files;
using Velbebex.MVVM.Base;
using Velbebex.MVVM.Commands;

namespace Velbebex.ViewModels.Dialogs.File
{
    /// <summary>What an action opens: a settings file or a library (serial-decoding configuration) file.</summary>
    public enum FileCategory
    {
        Binary,
        Library
    }

    /// <summary>
    ///     What a native open or save dialog chose: the path(s), and the command that acts on them once the
    ///     dialog closes. <see cref="Execute" /> takes a <see cref="TaskCompletionSource{Boolean}" /> that it
    ///     completes with the outcome of the action.
    /// </summary>
    public abstract class FileDialogViewModelBase : ViewModelBase
    {
        private readonly Func<FileDialogViewModelBase, bool> action;
        private string filePath;

        /// <summary>
        /// filePath seeds the dialog. Subclasses that pass none start with null, so Run yields
        /// false until the dialog sets FilePath.
        /// </summary>
        protected FileDialogViewModelBase(Func<FileDialogViewModelBase, bool> action, string filePath = null)
        {
            this.action = action;
            this.filePath = filePath;
            Execute = new RelayCommand<TaskCompletionSource<bool>>(Run);
        }

        public string FilePath
        {
            get => filePath;
            set => SetProperty(ref filePath, value);
        }

        /// <summary>
        /// Empty rather than null, so it can be enumerated before a dialog fills it.
        /// </summary>
        public string[] FileNames { get; set; } = Array.Empty<string>();

        public ICommand Execute { get; }

        /// <summary>
        /// Reports the outcome through the completion instead of throwing, so whoever awaits its
        /// Task sees either the result or the exception. With a null completion, both are dropped.
        /// </summary>
        private void Run(TaskCompletionSource<bool> completion)
        {
            bool result;
            try
            {
                // The action runs only once a path is chosen. An empty or null FilePath, or a null
                // action, yields false without invoking anything.
                result = !string.IsNullOrEmpty(FilePath) && (action?.Invoke(this) ?? false);
            }
            catch (Exception exception)
            {
                // Returning here keeps the completion from also being given a result.
                completion?.TrySetException(exception);
                return;
            }

            // TrySetResult does not throw if the completion has already finished. Running the
            // command twice with one completion therefore keeps the first outcome.
            completion?.TrySetResult(result);
        }
    }

    /// <summary>Opens a data or settings file.</summary>
    public sealed class OpenDialogViewModel : FileDialogViewModelBase
    {
        public OpenDialogViewModel(Func<FileDialogViewModelBase, bool> open)
            : base(open)
        {
        }
    }

    /// <summary>Saves the current data; read-only files are saved as GarraRio data only.</summary>
    public sealed class SaveDialogViewModel : FileDialogViewModelBase
    {
        public SaveDialogViewModel(Func<FileDialogViewModelBase, bool> save, bool isReadOnly)
            : base(save)
        {
            IsReadOnly = isReadOnly;
        }

        public bool IsReadOnly { get; }
    }

    /// <summary>Chooses the file that an action opens (settings or serial-decoding library).</summary>
    public sealed class OpenActionDialogViewModel : FileDialogViewModelBase
    {
        public OpenActionDialogViewModel(Func<FileDialogViewModelBase, bool> choose, FileCategory category, string filePath)
            : base(choose, filePath)
        {
            Category = category;
        }

        public FileCategory Category { get; }
    }

    /// <summary>Chooses the file that a save action writes.</summary>
    public sealed class SaveFileActionDialogViewModel : FileDialogViewModelBase
    {
        public SaveFileActionDialogViewModel(Func<FileDialogViewModelBase, bool> choose, SaveFilters filters, string filePath)
            : base(choose, filePath)
        {
            Filters = filters;
        }

        public SaveFilters Filters { get; }
    }

    /// <summary>Chooses the CSV file that an export-decoder action writes.</summary>
    public sealed class ExportDecoderActionDialogViewModel : FileDialogViewModelBase
    {
        public ExportDecoderActionDialogViewModel(Func<FileDialogViewModelBase, bool> choose, string filePath)
            : base(choose, filePath)
        {
        }
    }

    /// <summary>Chooses the file of an export (masks, AWG, timestamps, measurements).</summary>
    public sealed class ExportFileDialogViewModel : FileDialogViewModelBase
    {
        public ExportFileDialogViewModel(Func<FileDialogViewModelBase, bool> export, SaveFilters filter, string initialDirectory)
            : base(export)
        {
            Filter = filter;
            InitialDirectory = initialDirectory;
        }

        public SaveFilters Filter { get; }

        public string InitialDirectory { get; }
    }

    /// <summary>Opens a serial-decoding template.</summary>
    public sealed class OpenTemplateFileDialogViewModel : FileDialogViewModelBase
    {
        public OpenTemplateFileDialogViewModel(Func<FileDialogViewModelBase, bool> open, string initialDirectory)
            : base(open)
        {
            InitialDirectory = initialDirectory;
        }

        public string InitialDirectory { get; }
    }

    /// <summary>Opens a mask file.</summary>
    public sealed class OpenMaskFileDialogViewModel : FileDialogViewModelBase
    {
        public OpenMaskFileDialogViewModel(Func<FileDialogViewModelBase, bool> open, string initialDirectory)
            : base(open)
        {
            InitialDirectory = initialDirectory;
        }

        public string InitialDirectory { get; }
    }

    /// <summary>Chooses the CSV file that measurement logging writes to.</summary>
    public sealed class MeasurementsLoggingFilePathDialogViewModel : FileDialogViewModelBase
    {
        public MeasurementsLoggingFilePathDialogViewModel(Func<FileDialogViewModelBase, bool> choose, string filePath)
            : base(choose, filePath)
        {
        }
    }

    /// <summary>Chooses one or more files to open, with the caller's filter.</summary>
    public sealed class SelectFileOpenDialogViewModel : FileDialogViewModelBase
    {
        public SelectFileOpenDialogViewModel(Func<FileDialogViewModelBase, bool> open, string directory, string filter, bool isMultiSelect)
            : base(open)
        {
            Directory = directory;
            Filter = filter;
            IsMultiSelect = isMultiSelect;
        }

        public string Directory { get; }

        public string Filter { get; }

        public bool IsMultiSelect { get; }
    }

    /// <summary>Chooses the file that a save of <typeparamref name="TFileKind" /> writes.</summary>
    public sealed class SelectFileSaveDialogViewModel<TFileKind> : FileDialogViewModelBase
    {
        public SelectFileSaveDialogViewModel(Func<FileDialogViewModelBase, bool> save, TFileKind kind, string directory, SaveFilters filter)
            : base(save)
        {
            Kind = kind;
            Directory = directory;
            Filter = filter;
        }

        public TFileKind Kind { get; }

        public string Directory { get; }

        public SaveFilters Filter { get; }
    }

    /// <summary>Chooses a folder, a file name and a file type to export to.</summary>
    public sealed class FolderBrowserDialogViewModel : ViewModelBase
    {
        private readonly Func<FolderBrowserDialogViewModel, bool> action;

        public FolderBrowserDialogViewModel(Func<FolderBrowserDialogViewModel, bool> action, string folderName, string filename, IEnumerable<GarraRioFileType> typeFilters)
        {
            this.action = action;
            FolderName = folderName;
            Filename = filename;
            // Copied once, so later changes to the caller's sequence do not reach TypeFilters. A
            // null sequence throws here.
            TypeFilters = typeFilters.ToList();
            // With no types, SelectedType is the default of GarraRioFileType.
            SelectedType = TypeFilters.FirstOrDefault();
            // This follows the same completion rules as FileDialogViewModelBase.Run, with
            // FolderName taking the place of FilePath.
            Execute = new RelayCommand<TaskCompletionSource<bool>>(c =>
            {
                bool result;
                try
                {
                    // Only FolderName is required, so an empty Filename still reaches the action.
                    // Unlike the base class, action is called without a null check: a null action
                    // throws, and that exception goes to the completion.
                    result = !string.IsNullOrEmpty(FolderName) && action(this);
                }
                catch (Exception exception)
                {
                    c?.TrySetException(exception);
                    return;
                }

                c?.TrySetResult(result);
            });
        }

        public string FolderName { get; set; }

        public string Filename { get; set; }

        public IReadOnlyList<GarraRioFileType> TypeFilters { get; }

        public GarraRioFileType SelectedType { get; set; }

        public ICommand Execute { get; }
    }
}

namespace Velbebex.ViewModels.ReferenceWaveforms
{
    /// <summary>The kinds of file a reference waveform is saved to.</summary>
    public enum ReferenceFileKind
    {
        GarraRioData,
        Csv
    }
}

namespace Velbebex.ViewModels.Measurements
{
    /// <summary>The kinds of file measurements are exported to.</summary>
    public enum MeasurementFileKind
    {
        Csv
    }
}
