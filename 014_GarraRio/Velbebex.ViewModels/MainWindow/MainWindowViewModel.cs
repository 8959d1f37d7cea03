using System;
using System.Windows.Input;

using Velbebex.GarraRio.Reactive.SaveLoad;
using Velbebex.Helpers.Files;
using Velbebex.MVVM.Base;
using Velbebex.MVVM.Commands;
using Velbebex.MVVM.IoC;
using Velbebex.Services.Dialogs;
using Velbebex.Services.Layouts;

namespace Velbebex.ViewModels.MainWindow
{
    /// <summary>The main window: panel layout, opening files, and the dialogs of the device setup.</summary>
    public sealed class MainWindowViewModel : ViewModelBase
    {
        private readonly PPS.Application application = Velbebex.GarraRio.Bootstrap.CreateBindingManager().SetupDevices;
        private PanelPosition panelsPosition = PanelPosition.Left;
        private PanelBehaviour optionsPanelOverGraph = PanelBehaviour.Docked;
        private bool toolboxCurrentlyBusy;

        public MainWindowViewModel()
        {
            OpenFileCommand = new RelayCommand<string>(OpenFile);
        }

        public PanelPosition PanelsPosition
        {
            get => panelsPosition;
            set => SetProperty(ref panelsPosition, value);
        }

        public PanelBehaviour OptionsPanelOverGraph
        {
            get => optionsPanelOverGraph;
            set => SetProperty(ref optionsPanelOverGraph, value);
        }

        /// <summary>Whether a tool is saving or loading, so that closing needs a confirmation.</summary>
        public bool ToolboxCurrentlyBusy
        {
            get => toolboxCurrentlyBusy;
            set => SetProperty(ref toolboxCurrentlyBusy, value);
        }

        /// <summary>Opens the data file whose path is the parameter.</summary>
        public ICommand OpenFileCommand { get; }

        /// <summary>The dialog service that shows the device-setup and firmware dialogs.</summary>
        public IDialogService SetupDialogs => VelbebexIoC.Default.Resolve<IDialogService>(nameof(MainWindowViewModel));

        private void OpenFile(string path)
        {
            if (string.IsNullOrEmpty(path))
                return;

            ToolboxCurrentlyBusy = true;
            try
            {
                GarraRioFileType fileType = default;
                application.DeviceSetup.FileLoader.LoadFile(LoadFileSettings.CreateFromProgress(path, true), ref fileType, true);
            }
            finally
            {
                ToolboxCurrentlyBusy = false;
            }
        }
    }
}
