using System;
using System.IO;

namespace Velbebex.Interfaces.UI
{
    /// <summary>
    ///     The answer of a native dialog. It converts to the <c>bool?</c> of WPF's dialogs: true for
    ///     <see cref="OK" /> and <see cref="Yes" />, false for a refusal or cancellation, null when the dialog was
    ///     not shown.
    /// </summary>
    public readonly struct DialogResults : IEquatable<DialogResults>
    {
        private readonly int value;

        private DialogResults(int value)
        {
            this.value = value;
        }

        public static DialogResults None => new DialogResults(0);
        public static DialogResults NotHandled => new DialogResults(1);
        public static DialogResults OK => new DialogResults(2);
        public static DialogResults Yes => new DialogResults(3);
        public static DialogResults No => new DialogResults(4);
        public static DialogResults OperationCanceled => new DialogResults(5);

        public static implicit operator bool?(DialogResults result)
        {
            return result.value switch
            {
                2 or 3 => true,
                4 or 5 => false,
                _ => null
            };
        }

        public bool Equals(DialogResults other) => value == other.value;

        public override bool Equals(object obj) => obj is DialogResults other && Equals(other);

        public override int GetHashCode() => value;

        public static bool operator ==(DialogResults left, DialogResults right) => left.Equals(right);

        public static bool operator !=(DialogResults left, DialogResults right) => !left.Equals(right);

        public override string ToString()
        {
            return value switch
            {
                1 => nameof(NotHandled),
                2 => nameof(OK),
                3 => nameof(Yes),
                4 => nameof(No),
                5 => nameof(OperationCanceled),
                _ => nameof(None)
            };
        }
    }

    /// <summary>A dialog shown modally over its owner window.</summary>
    public interface IShowFileDialog
    {
        DialogResults ShowDialog();

        DialogResults ShowDialog(object owner);
    }

    /// <summary>The options of a native open or save dialog.</summary>
    public interface IFileDialog : IShowFileDialog, IDisposable
    {
        bool AddExtension { set; }
        bool CheckFileExists { set; }
        bool CheckPathExists { set; }
        string DefaultExt { set; }
        bool DereferenceLinks { set; }
        string FileName { get; set; }
        string Filter { get; set; }
        int FilterIndex { get; set; }
        string InitialDirectory { get; set; }
        bool RestoreDirectory { set; }
        string Title { set; }
        bool ValidateNames { set; }
    }

    public interface IOpenFileDialog : IFileDialog
    {
        bool Multiselect { set; }
        bool ShowReadOnly { set; }

        Stream OpenFile();
    }

    public interface ISaveFileDialog : IFileDialog
    {
        bool CreatePrompt { get; set; }
        bool OverwritePrompt { get; set; }
    }

    /// <summary>A dialog that chooses a folder.</summary>
    public interface IFolderDialog
    {
        string FolderName { get; set; }

        DialogResults ShowDialog();

        DialogResults ShowDialog(object owner);
    }
}

namespace Velbebex.Common.Types.File
{
    /// <summary>The sets of file types that a save dialog offers.</summary>
    public enum SaveFilters
    {
        all,
        garrario,
        ppcsv,
        Csv
    }
}
