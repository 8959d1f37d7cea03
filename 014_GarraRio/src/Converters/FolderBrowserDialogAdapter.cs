/*
 * Uses a save-file dialog as a folder picker. It fills the dialog from the view model's folder,
 * file name and type filters, then shows it on a WPF owner window with a button hook attached. On
 * confirmation it writes back the chosen directory, the file name without extension and the
 * selected type. Afterwards it runs the view model's Execute command with a TaskCompletionSource
 * and waits up to one second for it. The parameterless ShowDialog shows nothing and returns None.
 */
using System;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Interop;
using Config;
using Microsoft.Win32;
using Velbebex.Helpers.Files;
using Converters.Properties;
using Velbebex.Interfaces.UI;
using Velbebex.MVVM.IoC;
using Velbebex.MVVM.Resources;
using Velbebex.ViewModels.Dialogs.File;
using Action = System.Action;
namespace Converters;

internal sealed class FolderBrowserDialogAdapter : IFolderDialog
  {
    private readonly SaveFileDialog saveFileDialog;
    private readonly FolderBrowserDialogViewModel viewModel;
    private readonly Localizer localizer;

    public FolderBrowserDialogAdapter(FolderBrowserDialogViewModel folderBrowserDialogViewModel)
    {
      this.localizer = VelbebexIoC.Default.Resolve<Localizer>(StringTable.GetString(61977));
      this.viewModel = folderBrowserDialogViewModel;
      // With OverwritePrompt off, picking a name that already exists raises no overwrite question.
      this.saveFileDialog = new SaveFileDialog()
      {
        OverwritePrompt = false
      };
    }

    private string folderName;

    public string FolderName
    {
      get => this.folderName;
      set => this.folderName = value;
    }

    public DialogResults ShowDialog() => DialogResults.None;

    public DialogResults ShowDialog(object owner)
    {
      bool flag = false;
      this.saveFileDialog.Title = this.localizer.GetString(Resources.Strings_SelectFolder);
      // A folder that no longer exists falls back to the local application data folder.
      if (Directory.Exists(this.viewModel.FolderName))
      {
        this.saveFileDialog.InitialDirectory = this.viewModel.FolderName;
      }
      else
      {
        this.saveFileDialog.InitialDirectory = Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData);
      }
      this.saveFileDialog.FileName = this.viewModel.Filename;
      this.saveFileDialog.Filter = string.Join(Strings.PSDialogFilterSeparator, this.viewModel.TypeFilters.Select(this.FormatFilter));
      // FilterIndex is 1-based, so the matching position is shifted by one. If the selected type
      // is third in TypeFilters, this gives 2 + 1 = 3. A type not in the list gives the default
      // tuple with index 0, so the first filter is selected.
      this.saveFileDialog.FilterIndex = this.viewModel.TypeFilters.Select((type, index) => (type, index)).FirstOrDefault(tuple => tuple.type == this.viewModel.SelectedType).index + 1;
      Window window = owner as Window;
      // Without a Window that has an HwndSource, nothing is shown, Execute is not run, and None is
      // returned.
      if (window is null || !(PresentationSource.FromVisual(window) is HwndSource presentationSource))
        return DialogResults.None;
      using (FileDialogExtensions.AttachButtonHook(this.saveFileDialog, presentationSource, StringTable.GetString(62136), this.localizer.GetString(Resources.Strings_PleaseWait)))
      {
        bool? nullable = this.saveFileDialog.ShowDialog(window);
        // Only a confirmed dialog updates FolderName and the view model. A cancel leaves them as
        // they were and ends in No.
        if (nullable.Value)
        {
          FolderName = Path.GetDirectoryName(this.saveFileDialog.FileName);
          this.viewModel.FolderName = this.FolderName;
          this.viewModel.Filename = Path.GetFileNameWithoutExtension(this.saveFileDialog.FileName);
          // This converts back to a 0-based position, so FilterIndex 3 picks TypeFilters element
          // 2. A position past the end yields default(GarraRioFileType).
          int index = this.saveFileDialog.FilterIndex - 1;
          this.viewModel.SelectedType = index < this.viewModel.TypeFilters.Count() ? this.viewModel.TypeFilters.ElementAt(index) : default(GarraRioFileType);
          flag = true;
        }
      }
      // Execute runs whether or not the dialog was confirmed. The calling thread blocks for at
      // most one second, and an unfinished task is then completed with false so it never stays
      // pending.
      TaskCompletionSource<bool> completionSource = new TaskCompletionSource<bool>();
      this.viewModel.Execute.Execute(completionSource);
      completionSource.Task.Wait(TimeSpan.FromSeconds(1.0));
      if (!completionSource.Task.IsCompleted)
        completionSource.TrySetResult(false);
      return flag ? DialogResults.Yes : DialogResults.No;
    }

    private string FormatFilter(GarraRioFileType fileType)
    {
      // Builds one filter entry: a localized description looked up by a string-table prefix plus
      // the type name, and a pattern made from a string-table part and the type's extension,
      // written twice between string-table separators.
      string input = this.localizer.GetString($"{StringTable.GetString(60489)}{fileType}");
      string str = StringTable.GetString(60780) + Velbebex.Helpers.Files.CSV.FileExtensions.GetFileExtension(fileType);
      return $"{input}{StringTable.GetString(60771)}{str}{StringTable.GetString(60777)}{str}";
    }
  }
