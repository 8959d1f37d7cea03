/*
 * Shows WPF views for view models as modal dialogs, native folder and file dialogs or modeless
 * windows, and runs a native save dialog whose chosen filter maps back to a file type. For a modal
 * request, the view is built on the main thread. A plain element is wrapped in a DialogHostWindow,
 * and the result is dispatched by its runtime type to a helper that shows it on the main thread
 * and waits for its outcome. A modeless request keeps at most one window per view-model type in a
 * shared dictionary, and the window's Closed handler removes that entry. The constructor
 * subscribes to lightbox openings so the main window is activated.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using Converters.Properties;
using Velbebex.Common.Types.Events;
using Velbebex.Helpers.Files;
using Velbebex.Interfaces.UI;
using Velbebex.MVVM.Base;
using Velbebex.Services.Dialogs;
using Velbebex.Services.EventPublishers;
using Velbebex.ViewModels.Dialogs;
using SaveFileDialog = Microsoft.Win32.SaveFileDialog;
using Synchronizer = Velbebex.Helpers.Synchronizer;

namespace Converters
{
    /// <summary>
    /// Platform layer over DialogServiceBase that turns view models into shown WPF windows or
    /// dialogs and tracks which modeless windows are open.
    /// </summary>
    internal sealed class DialogService : DialogServiceBase
    {
        #region Fields

        //--------------------------------------------------------------------------------------
        private readonly ConcurrentDictionary<Type, object> openAndShownWindows;

        #endregion Fields

        #region Constructors

        //--------------------------------------------------------------------------------------
        public DialogService(IEventPublisher eventPublisher)
            : base(eventPublisher)
        {
            // Keyed by view-model type, so a second modeless Show for the same type reuses the
            // existing window instead of opening another.
            this.openAndShownWindows = new ConcurrentDictionary<Type, object>();

            //--------------------------------------------------------------------------------------
            this.Disposables.Add(
                this.EventPublisher.GetEvent<LightboxOpeningEvent>().Subscribe(
                    e =>
                    {
                        // If MainView is null or not a Window, the handler does nothing and still
                        // reports true.
                        var mainWindow = this.ViewLocator.MainView as Window;

                        bool Handler()
                        {
                            if (mainWindow is not null)
                            {
                                mainWindow.Activate();
                            }

                            return true;
                        }

                        // The returned task is not waited on, so activation happens later on the
                        // main thread.
                        Synchronizer.InvokeOnMainThreadAsync(Handler);
                    }));
        }

        #endregion Constructors

        #region Methods

        //--------------------------------------------------------------------------------------
        protected override Result PlatformSpecificShowModal(ViewModelBase viewModel)
        {
            object BuildView()
            {
                return this.ViewLocator.CreateView(viewModel.GetType(), viewModel);
            }

            // WPF elements must be created on the dispatcher thread that owns them, so the view is
            // built there and the caller waits for it.
            var dialog = Synchronizer.InvokeOnMainThreadAsync(BuildView).Result;
            // A view that is an element but not a window, such as a user control, cannot be shown
            // by itself and is hosted in a DialogHostWindow.
            if (dialog is FrameworkElement element and not Window)
            {
                dialog = Synchronizer.InvokeOnMainThreadAsync(() => new GarraRio.Wpf.Controls.DialogHostWindow(element, viewModel)).Result;
            }

            //--------------------------------------------------------------------------------------
            if (dialog is Window window)
            {
                // The view model may already be disposed, or a message may already have finished
                // while the view was built; then nothing is shown and Cancel is returned.
                if (viewModel.IsDisposed || (viewModel is MessageViewModelBase messageViewModel && messageViewModel.HasFinished))
                {
                    return Result.Cancel;
                }

                // Views that are neither a Window, a folder dialog nor a file dialog fall through
                // to Cancel.
                return this.ShowModalWindow(window);
            }

            //--------------------------------------------------------------------------------------
            if (dialog is IFolderDialog folderDialog)
            {
                return this.ShowModalFolderDialog(folderDialog);
            }

            //--------------------------------------------------------------------------------------
            if (dialog is IFileDialog fileDialog)
            {
                return this.ShowModalFileDialog(fileDialog);
            }

            //--------------------------------------------------------------------------------------
            return Result.Cancel;
        }

        //--------------------------------------------------------------------------------------
        private Result ShowModalWindow(Window window)
        {
            bool? result = null;

            bool? Handler()
            {
                // Owner is the main window when MainView is a Window, and null otherwise.
                window.Owner = this.ViewLocator.MainView as Window;
                return window.ShowDialog();
            }

            result = Synchronizer.InvokeOnMainThreadAsync(Handler).Result;
            // Window.ShowDialog returns a nullable bool, so a null outcome is treated the same as
            // false.
            if (!result.HasValue)
            {
                return Result.Cancel;
            }

            return result.Value ? Result.OK : Result.Cancel;
        }

        //--------------------------------------------------------------------------------------
        private Result ShowModalFileDialog(IFileDialog fileDialog)
        {
            Result Handler()
            {
                // Anything other than true, whether false or null, counts as Cancel; the same rule
                // holds for the folder dialog below.
                if (fileDialog.ShowDialog(this.ViewLocator.MainView as Window) != true)
                {
                    return Result.Cancel;
                }

                return Result.OK;
            }

            return Synchronizer.InvokeOnMainThreadAsync(Handler).Result;
        }

        //--------------------------------------------------------------------------------------
        private Result ShowModalFolderDialog(IFolderDialog folderDialog)
        {
            Result Handler()
            {
                if (folderDialog.ShowDialog(this.ViewLocator.MainView as Window) != true)
                {
                    return Result.Cancel;
                }

                return Result.OK;
            }

            return Synchronizer.InvokeOnMainThreadAsync(Handler).Result;
        }

        //--------------------------------------------------------------------------------------
        protected override void PlatformSpecificShow(ViewModelBase viewModel)
        {
            // The key check and the lookup are two separate steps. If the entry is removed in
            // between, existing is null, nothing is shown and the method still returns.
            if (this.openAndShownWindows.Any(a => a.Key == viewModel.GetType()))
            {
                this.openAndShownWindows.TryGetValue(viewModel.GetType(), out var existing);

                if (existing is Window existingWindow)
                {
                    Synchronizer.InvokeOnMainThread(
                        () =>
                        {
                            // Hiding a visible window and then showing it again re-shows the
                            // existing window rather than creating a second one.
                            if (existingWindow.IsVisible)
                            {
                                existingWindow.Hide();
                            }

                            existingWindow.Show();
                        });
                }

                return;
            }

            // Unlike the modal path, the view is created on the calling thread.
            var view = this.ViewLocator.CreateView(viewModel.GetType(), viewModel);
            if (view is FrameworkElement element and not Window)
            {
                view = new GarraRio.Wpf.Controls.DialogHostWindow(element, viewModel);
            }

            //--------------------------------------------------------------------------------------
            if (view is not Window window)
            {
                // Only windows can be shown modelessly, so any other view is dropped and its view
                // model is disposed.
                viewModel.Dispose();
                return;
            }

            //--------------------------------------------------------------------------------------
            Synchronizer.InvokeOnMainThread(
                () =>
                {
                    // Show returns at once, so the view model's lifetime is tied to the Closed
                    // event below rather than to this call.
                    window.Owner = this.ViewLocator.MainView as Window;
                    window.Show();

                    //--------------------------------------------------------------------------------------
                    void OnClosed(object sender, EventArgs e)
                    {
                        // Removing the entry lets the next Show for this type create a fresh
                        // window.
                        this.openAndShownWindows.TryRemove(viewModel.GetType(), out _);

                        //--------------------------------------------------------------------------------------
                        viewModel.Dispose();
                        // The handler detaches itself so it runs once and the window no longer
                        // references it.
                        window.Closed -= OnClosed;
                    }

                    window.Closed += OnClosed;
                });

            // The entry is added after the window is shown. If the type is already present, TryAdd
            // leaves the existing entry unchanged.
            this.openAndShownWindows.TryAdd(viewModel.GetType(), window);
        }

        #endregion Methods
    }

    //--------------------------------------------------------------------------------------
    internal sealed class NativeFileDialogService
        : NativeFileDialogServiceBase
    {
        //--------------------------------------------------------------------------------------
        protected override Result PlatformSpecificShowNativeSaveDialog(
            string initialFileName, string initialDirectory, GarraRioFileType[] filterTypes, GarraRioFileType defaultFilterType)
        {
            // OverwritePrompt makes the dialog ask before an existing file is replaced.
            var dialog =
                new SaveFileDialog
                {
                    FileName = initialFileName,
                    InitialDirectory = initialDirectory,
                    OverwritePrompt = true
                };

            bool? result = null;

            // Filters are set inside the handler, so the dialog is configured on the same main
            // thread that shows it.
            bool? handler()
            {
                this.SetupSaveFilters(dialog, filterTypes, defaultFilterType);
                return dialog.ShowDialog();
            }

            //--------------------------------------------------------------------------------------
            result = Synchronizer.InvokeOnMainThreadAsync(handler).Result;
            // Only an explicit true counts as a confirmed save; false and null both return Cancel.
            if (result is not null && result == true)
            {
                this.Filename = dialog.FileName;
                // FilterIndex is 1-based and the filters were added in the order of filterTypes.
                // For example, choosing the second filter gives FilterIndex 2, which maps to
                // filterTypes[1].
                this.FileType = filterTypes[dialog.FilterIndex - 1];
                return Result.OK;
            }

            return Result.Cancel;
        }

        //--------------------------------------------------------------------------------------
        private void SetupSaveFilters(
            Microsoft.Win32.FileDialog currentDialog, IEnumerable<GarraRioFileType> filterTypes, GarraRioFileType defaultType)
        {
            // The entries are joined with pipes into the Filter string, one entry per file type,
            // in input order.
            var filters = new List<string>();

            // Setup filters and select default if available.
            foreach (var fileType in filterTypes)
            {
                // Each file type becomes one filter entry, built from the type and the
                // all-supported-files resource label.
                filters.Add(this.CreateFilterString(fileType, Resources.MessageDialogService_OpenOrSaveFile_AllSupportedPSFiles));

                if (fileType == defaultType)
                {
                    // The count right after adding is the 1-based position of this entry. For
                    // example, a default that is the third type sets FilterIndex to 3. If the
                    // default matches more than once, the last match wins; if it never matches,
                    // FilterIndex keeps the dialog's own value.
                    currentDialog.FilterIndex = filters.Count;
                }
            }

            //--------------------------------------------------------------------------------------
            currentDialog.Filter = string.Join("|", filters);
        }
    }
}
