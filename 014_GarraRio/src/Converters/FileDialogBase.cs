/*
 * Adapts a WPF FileDialog to the application's dialog interfaces. Subclasses assign the dialog
 * field, and most option properties are write-only pass-throughs to it. Showing with an owner
 * copies the selected paths into the view model and then runs its Execute command before reporting
 * OK.
 */
using Microsoft.Win32;
using Velbebex.Interfaces.UI;
using Velbebex.ViewModels.Dialogs.File;
using System;
using System.IO;
using System.Threading.Tasks;
using System.Windows;

// ReSharper disable once CheckNamespace
namespace Converters;

internal class FileDialogBase : IFileDialog, IShowFileDialog, IDisposable
{
    public bool AddExtension
    {
        set => this.dialog.AddExtension = value;
    }

    public bool CheckFileExists
    {
        set => this.dialog.CheckFileExists = value;
    }

    public bool CheckPathExists
    {
        set => this.dialog.CheckPathExists = value;
    }

    public string DefaultExt
    {
        set => this.dialog.DefaultExt = value;
    }

    public bool DereferenceLinks
    {
        set => this.dialog.DereferenceLinks = value;
    }

    public string FileName
    {
        get => this.dialog.FileName;
        set => this.dialog.FileName = value;
    }

    public string Filter
    {
        get => this.dialog.Filter;
        set => this.dialog.Filter = value;
    }

    public int FilterIndex
    {
        get => this.dialog.FilterIndex;
        set => this.dialog.FilterIndex = value;
    }

    public string InitialDirectory
    {
        get => this.dialog.InitialDirectory;
        set => this.dialog.InitialDirectory = value;
    }

    public bool RestoreDirectory
    {
        set => this.dialog.RestoreDirectory = value;
    }

    public string Title
    {
        set => this.dialog.Title = value;
    }

    public bool ValidateNames
    {
        set => this.dialog.ValidateNames = value;
    }

    protected FileDialogBase(FileDialogViewModelBase viewModel)
    {
        this._viewModel = viewModel;
    }
    
    /// <summary>
    /// Stays null until a subclass constructor assigns it; touching any property before then throws
    /// NullReferenceException.
    /// </summary>
    protected FileDialog dialog = null!;

    /// <summary>
    /// Without an owner, nothing is shown and NotHandled is returned.
    /// </summary>
    Velbebex.Interfaces.UI.DialogResults IShowFileDialog.ShowDialog() => Velbebex.Interfaces.UI.DialogResults.NotHandled;
    Velbebex.Interfaces.UI.DialogResults IShowFileDialog.ShowDialog(object owner)
    {
        // A missing starting folder is replaced with the user's Documents folder before the dialog
        // opens.
        if (Directory.Exists(this.dialog.InitialDirectory) == false)
        {
            this.dialog.InitialDirectory = Environment.GetFolderPath(Environment.SpecialFolder.MyDocuments);
        }

        // An owner that is not a Window becomes null, so the dialog then has no owner.
        var result = this.dialog.ShowDialog(owner as Window);
        // A false result (cancel or close) returns OperationCanceled and leaves the view model
        // unchanged.
        if (!result!.Value)
        {
            return Velbebex.Interfaces.UI.DialogResults.OperationCanceled;
        }

        {
            _viewModel.FilePath = dialog.FileName;
        }

        _viewModel.FileNames = dialog.FileNames;

        // Gives the command up to a second to complete, then completes it with false.
        var spinWhileCommandExecutes = new TaskCompletionSource<bool>();
        // The TaskCompletionSource is the command parameter, so the command can signal when it is
        // done. This thread blocks for at most one second.
        _viewModel.Execute.Execute(spinWhileCommandExecutes);

        spinWhileCommandExecutes.Task.Wait(TimeSpan.FromSeconds(1));
        if (!spinWhileCommandExecutes.Task.IsCompleted)
        {
            // TrySetResult has no effect if the command finished meanwhile. OK is returned in both
            // cases.
            spinWhileCommandExecutes.TrySetResult(false);
        }

        return Velbebex.Interfaces.UI.DialogResults.OK;
    }

    public void Dispose()
    {
    }

    private readonly FileDialogViewModelBase _viewModel;
}
