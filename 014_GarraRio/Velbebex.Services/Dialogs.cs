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
