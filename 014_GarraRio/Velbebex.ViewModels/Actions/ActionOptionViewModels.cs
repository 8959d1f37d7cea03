/*
 * Holds the editable options behind action events and callbacks: lists of named sources that can
 * be ticked, paths picked through dialogs, file types, program arguments and sounds. Source
 * options derive from SourcesOptionViewModelBase, which wraps each name in a
 * SelectableSourceViewModel and reads the ticked names back. Path options derive from
 * PathOptionViewModelBase. Its Browse command asks the subclass for a dialog view-model, shows it
 * through the dialog service from the shared container, and writes the chosen string into Path.
 * Both sound options play through one static helper, which resolves a sound factory and lets each
 * sound dispose itself when playback ends.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using System.Windows.Input;

using Velbebex.Common.Interfaces;
using Velbebex.Common.Types.File;
using Velbebex.Helpers.Files;
using Velbebex.MVVM.Base;
using Velbebex.MVVM.Commands;
using Velbebex.MVVM.IoC;
using Velbebex.Services.Dialogs;
using Velbebex.ViewModels.Dialogs.File;

namespace Velbebex.ViewModels.Actions
{
    /// <summary>A source (mask, decoder, measurement) that an action event or callback can use, ticked or not.</summary>
    public sealed class SelectableSourceViewModel : ViewModelBase
    {
        private bool isSelected;

        public SelectableSourceViewModel(string name, bool isSelected = false)
        {
            Name = name;
            // The initial tick is written straight to the field, so building the item does not go
            // through SetProperty.
            this.isSelected = isSelected;
        }

        public string Name { get; }

        public bool IsSelected
        {
            get => isSelected;
            set => SetProperty(ref isSelected, value);
        }
    }

    /// <summary>The sources an action option chooses from.</summary>
    public abstract class SourcesOptionViewModelBase : ViewModelBase
    {
        protected SourcesOptionViewModelBase(IEnumerable<string> sourceNames)
        {
            // Every name becomes its own item, unticked, in input order, and duplicate names give
            // separate items. The sequence is enumerated once here, so later changes to it are not
            // seen.
            Sources = new ObservableCollection<SelectableSourceViewModel>(sourceNames.Select(n => new SelectableSourceViewModel(n)));
        }

        public ObservableCollection<SelectableSourceViewModel> Sources { get; }

        /// <summary>
        /// Evaluated lazily on each enumeration, so it reflects the ticks at that moment and keeps
        /// the order of Sources. Example: with sources A, B and C and only B and C ticked, it
        /// yields B, C. With none ticked it yields an empty sequence.
        /// </summary>
        public IEnumerable<string> SelectedSources => Sources.Where(s => s.IsSelected).Select(s => s.Name);
    }

    /// <summary>A path that an action option holds, chosen through a native file dialog.</summary>
    public abstract class PathOptionViewModelBase : ViewModelBase
    {
        private string path;

        protected PathOptionViewModelBase(string path)
        {
            this.path = path;
            // Browse builds a fresh dialog each time it runs. The callback given to CreateDialog
            // assigns the chosen string to Path through its setter and returns true to the dialog.
            Browse = new RelayCommand(() =>
            {
                var dialog = CreateDialog(chosen =>
                {
                    Path = chosen;
                    return true;
                });
                // The dialog service comes from the shared container, with the concrete type's
                // name passed along. If none resolves, the null-conditional call skips showing the
                // dialog and Path stays as it was.
                VelbebexIoC.Default.Resolve<IDialogService>(GetType().Name)?.ShowModal(dialog);
            });
        }

        public string Path
        {
            get => path;
            set => SetProperty(ref path, value);
        }

        public ICommand Browse { get; }

        /// <summary>
        /// Subclasses return the dialog view-model, and Path changes only if that dialog calls
        /// choose with the picked string.
        /// </summary>
        protected abstract ViewModelBase CreateDialog(Func<string, bool> choose);
    }
}

namespace Velbebex.ViewModels.Actions.ActionCallbacks.CallbackItems.Options.Save
{
    /// <summary>The folder and file name that a save callback writes to.</summary>
    public sealed class SaveCallbackLocationViewModel : ViewModels.Actions.PathOptionViewModelBase
    {
        public SaveCallbackLocationViewModel(string folder)
            : base(folder)
        {
        }

        /// <summary>
        /// The file name offered the first time the dialog opens; the dialog's callback replaces it
        /// with the name the user entered.
        /// </summary>
        public string FileName { get; set; } = "capture";

        protected override ViewModelBase CreateDialog(Func<string, bool> choose)
        {
            // The file name is copied before choose runs, so FileName is updated even though only
            // the folder becomes Path. The dialog opens at the current folder and name and offers
            // only the PsData type.
            return new FolderBrowserDialogViewModel(d =>
            {
                FileName = d.Filename;
                return choose(d.FolderName);
            }, Path, FileName, new[] { GarraRioFileType.PsData });
        }
    }

    /// <summary>The file type that a save callback writes.</summary>
    public sealed class SaveCallbackSavePreferenceViewModel : ViewModelBase
    {
        /// <summary>
        /// Starts as PsData, the first entry of FileTypes.
        /// </summary>
        private GarraRioFileType selectedFileType = GarraRioFileType.PsData;

        public IReadOnlyList<GarraRioFileType> FileTypes { get; } = new[] { GarraRioFileType.PsData, GarraRioFileType.Csv, GarraRioFileType.Txt, GarraRioFileType.Mat };

        public GarraRioFileType SelectedFileType
        {
            get => selectedFileType;
            set => SetProperty(ref selectedFileType, value);
        }
    }
}

namespace Velbebex.ViewModels.Actions.ActionCallbacks.CallbackItems.Options.RunExternal
{
    /// <summary>The program that a run-external callback starts.</summary>
    public sealed class RunExternalCallbackLocationViewModel : ViewModels.Actions.PathOptionViewModelBase
    {
        public RunExternalCallbackLocationViewModel(string program)
            : base(program)
        {
        }

        protected override ViewModelBase CreateDialog(Func<string, bool> choose)
        {
            // The dialog opens in the folder of the current program, and the null coalescing keeps
            // a null Path from reaching GetDirectoryName. The filter uses the standard dialog
            // format of bar-separated display text and pattern pairs, offering programs first and
            // then all files.
            return new SelectFileOpenDialogViewModel(d => choose(d.FilePath), System.IO.Path.GetDirectoryName(Path ?? string.Empty),
                "Programs (*.exe;*.bat;*.cmd)|*.exe;*.bat;*.cmd|All files (*.*)|*.*", false);
        }
    }

    /// <summary>The command-line arguments of the program that a run-external callback starts.</summary>
    public sealed class RunExternalCallbackArgumentsViewModel : ViewModelBase
    {
        private string arguments = string.Empty;

        public string Arguments
        {
            get => arguments;
            // A null value is stored as an empty string, so Arguments is never null, in line with
            // its empty initial value.
            set => SetProperty(ref arguments, value ?? string.Empty);
        }
    }
}

namespace Velbebex.ViewModels.Actions.ActionCallbacks.CallbackItems.Options.Sounds
{
    /// <summary>The built-in sound that a sound callback plays; Play tries it.</summary>
    public sealed class SoundCallbackSoundPreferenceViewModel : ViewModelBase
    {
        private string selectedSound;

        /// <summary>The keys of the built-in sounds in the strings table.</summary>
        public static readonly IReadOnlyList<string> BuiltInSounds = new[] { "Sound.Beep", "Sound.Chime", "Sound.Alarm", "Sound.Notify" };

        public SoundCallbackSoundPreferenceViewModel()
            : this(BuiltInSounds)
        {
        }

        public SoundCallbackSoundPreferenceViewModel(IEnumerable<string> soundResourceKeys)
        {
            Sounds = soundResourceKeys.ToList();
            // The first key is selected by default. With an empty list the selection is null,
            // which keeps Play disabled.
            selectedSound = Sounds.FirstOrDefault();
            // Play asks the factory for the resource named by the selected key and can run only
            // while a key is selected.
            Play = new RelayCommand(() => PlaySound(f => f.CreateFromResource(SelectedSound)), () => SelectedSound != null);
        }

        public IReadOnlyList<string> Sounds { get; }

        public string SelectedSound
        {
            get => selectedSound;
            set => SetProperty(ref selectedSound, value);
        }

        public ICommand Play { get; }

        /// <summary>
        /// Shared by both sound options; each caller decides how the factory builds its sound.
        /// </summary>
        internal static void PlaySound(Func<ISoundFactory, ISound> create)
        {
            var factory = VelbebexIoC.Default.Resolve<ISoundFactory>(nameof(SoundCallbackSoundPreferenceViewModel));
            // If no factory is registered, or the factory returns null, nothing plays and no error
            // is raised.
            var sound = factory == null ? null : create(factory);
            if (sound == null)
                return;

            // No reference to the sound is kept after this method, so it disposes itself when
            // playback completes. The handler is attached before Play so that a completion raised
            // during Play is not missed.
            sound.PlaybackCompleted += sound.Dispose;
            sound.Play();
        }
    }

    /// <summary>A sound file of the user's that a sound callback plays.</summary>
    public sealed class SoundCustomFilePreferenceViewModel : ViewModels.Actions.PathOptionViewModelBase
    {
        public SoundCustomFilePreferenceViewModel(string filePath)
            : base(filePath)
        {
            // Play can run only when a file exists at Path, and File.Exists returns false for a
            // null path, so an unset option stays disabled.
            Play = new RelayCommand(() => SoundCallbackSoundPreferenceViewModel.PlaySound(f => f.CreateFromFile(Path)), () => File.Exists(Path));
        }

        public ICommand Play { get; }

        protected override ViewModelBase CreateDialog(Func<string, bool> choose)
        {
            // Uses the same start-folder rule as the program option, with a filter that offers
            // wave files first.
            return new SelectFileOpenDialogViewModel(d => choose(d.FilePath), System.IO.Path.GetDirectoryName(Path ?? string.Empty),
                "Sounds (*.wav)|*.wav|All files (*.*)|*.*", false);
        }
    }
}

namespace Velbebex.ViewModels.Actions.ActionCallbacks.CallbackItems.Options.ExportDecoder
{
    /// <summary>The CSV file that an export-decoder callback writes.</summary>
    public sealed class ExportDecoderCallbackLocationViewModel : ViewModels.Actions.PathOptionViewModelBase
    {
        public ExportDecoderCallbackLocationViewModel(string filePath)
            : base(filePath)
        {
        }

        protected override ViewModelBase CreateDialog(Func<string, bool> choose)
        {
            // The export dialog receives the current path and calls back with the file path the
            // user chose.
            return new ExportDecoderActionDialogViewModel(d => choose(d.FilePath), Path);
        }
    }

    /// <summary>The serial decoders whose data an export-decoder callback writes.</summary>
    public sealed class ExportDecoderCallbackSourcesViewModel : ViewModels.Actions.SourcesOptionViewModelBase
    {
        public ExportDecoderCallbackSourcesViewModel(IEnumerable<string> decoders)
            : base(decoders)
        {
        }
    }
}

namespace Velbebex.ViewModels.Actions.ActionEvents.Options.Masks
{
    /// <summary>The masks whose failure raises an action event.</summary>
    public sealed class MaskEventSourcesViewModel : ViewModels.Actions.SourcesOptionViewModelBase
    {
        /// <summary>
        /// Masks are listed by name and all start unticked; the ticked names come back through
        /// SelectedSources.
        /// </summary>
        public MaskEventSourcesViewModel(IEnumerable<string> masks)
            : base(masks)
        {
        }
    }
}

namespace Velbebex.ViewModels.Actions.ActionEvents.Options.MeasurementLimit
{
    /// <summary>The measurements whose limit failure raises an action event.</summary>
    public sealed class MeasurementLimitEventSourcesViewModel : ViewModels.Actions.SourcesOptionViewModelBase
    {
        public MeasurementLimitEventSourcesViewModel(IEnumerable<string> measurements)
            : base(measurements)
        {
        }
    }
}

namespace Velbebex.ViewModels.Actions.ActionEvents.Options.SerialDecoding
{
    /// <summary>The serial decoders whose match raises an action event.</summary>
    public sealed class SerialDecoderEventSourcesViewModel : ViewModels.Actions.SourcesOptionViewModelBase
    {
        public SerialDecoderEventSourcesViewModel(IEnumerable<string> decoders)
            : base(decoders)
        {
        }
    }
}
