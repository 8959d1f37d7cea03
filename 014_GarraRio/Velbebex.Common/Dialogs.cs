using System;
using System.Reactive.Disposables;

using Velbebex.Common.Types.Events;
using Velbebex.MVVM.Base;
using Velbebex.MVVM.IoC;
using Velbebex.MVVM.ViewLocation;
using Velbebex.Services.EventPublishers;

namespace Velbebex.Services.Dialogs
{
    public enum Result
    {
        OK,
        Cancel
    }

    /// <summary>Shows a view-model in the view registered for it, as a modal dialog or a window.</summary>
    public interface IDialogService
    {
        Result ShowModal(ViewModelBase viewModel);

        void Show(ViewModelBase viewModel);
    }

    /// <summary>
    ///     The platform-free part of the dialog service: tells the main window that a lightbox opens and
    ///     closes around each modal dialog.
    /// </summary>
    public abstract class DialogServiceBase : IDialogService, IDisposable
    {
        protected DialogServiceBase(IEventPublisher eventPublisher)
        {
            EventPublisher = eventPublisher;
        }

        protected IEventPublisher EventPublisher { get; }

        protected IViewLocator ViewLocator => VelbebexIoC.Default.Resolve<IViewLocator>(nameof(DialogServiceBase));

        protected CompositeDisposable Disposables { get; } = new CompositeDisposable();

        public Result ShowModal(ViewModelBase viewModel)
        {
            EventPublisher.Publish(new LightboxOpeningEvent());
            try
            {
                return PlatformSpecificShowModal(viewModel);
            }
            finally
            {
                EventPublisher.Publish(new LightboxClosingEvent());
            }
        }

        public void Show(ViewModelBase viewModel)
        {
            PlatformSpecificShow(viewModel);
        }

        public void Dispose()
        {
            Disposables.Dispose();
        }

        protected abstract Result PlatformSpecificShowModal(ViewModelBase viewModel);

        protected abstract void PlatformSpecificShow(ViewModelBase viewModel);
    }
}

namespace Velbebex.Services.Dialogs
{
    using Velbebex.Helpers.Files;

    /// <summary>The native save dialog that the save and export commands show.</summary>
    public interface INativeFileDialogService
    {
        /// <summary>The path chosen by the last dialog that was answered OK.</summary>
        string Filename { get; }

        /// <summary>The file type chosen by the last dialog that was answered OK.</summary>
        GarraRioFileType FileType { get; }

        Result ShowNativeSaveDialog(string initialFileName, string initialDirectory, GarraRioFileType[] filterTypes, GarraRioFileType defaultFilterType);
    }

    public abstract class NativeFileDialogServiceBase : INativeFileDialogService
    {
        public string Filename { get; protected set; }

        public GarraRioFileType FileType { get; protected set; }

        public Result ShowNativeSaveDialog(string initialFileName, string initialDirectory, GarraRioFileType[] filterTypes, GarraRioFileType defaultFilterType)
        {
            if (filterTypes == null || filterTypes.Length == 0)
                filterTypes = new[] { defaultFilterType };

            return PlatformSpecificShowNativeSaveDialog(initialFileName, initialDirectory, filterTypes, defaultFilterType);
        }

        protected abstract Result PlatformSpecificShowNativeSaveDialog(string initialFileName, string initialDirectory, GarraRioFileType[] filterTypes, GarraRioFileType defaultFilterType);

        /// <summary>A dialog filter of one file type ("Description (*.ext)|*.ext"); the description defaults to the type's name.</summary>
        protected string CreateFilterString(GarraRioFileType fileType, string description)
        {
            var extension = "*" + Velbebex.Helpers.Files.CSV.FileExtensions.GetFileExtension(fileType);
            var name = fileType == GarraRioFileType.Unknown ? description : fileType.ToString();
            return $"{name} ({extension})|{extension}";
        }
    }
}

namespace Velbebex.Helpers
{
    using System.Threading.Tasks;

    using Velbebex.MVVM.Interfaces;
    using Velbebex.MVVM.IoC;

    /// <summary>Static access to the application's <see cref="ISynchronizer" />.</summary>
    public static class Synchronizer
    {
        private static ISynchronizer Instance => VelbebexIoC.Default.Resolve<ISynchronizer>(nameof(Synchronizer));

        public static void InvokeOnMainThread(Action action) => Instance.InvokeOnMainThread(action);

        public static Task InvokeOnMainThreadAsync(Action action) => Instance.InvokeOnMainThreadAsync(action);

        public static Task<T> InvokeOnMainThreadAsync<T>(Func<T> function) => Instance.InvokeOnMainThreadAsync(function);

        public static void InvokeInBackground(Action action, object state = null) => Instance.InvokeInBackground(action, state);
    }
}
