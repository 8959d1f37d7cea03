/*
 * Drives the application from startup to exit. OnStartup records the start time, keeps the
 * command-line arguments, shows a splash screen unless the first argument is "mcpserver", and runs
 * bootstrap logging and initialisation before handing over to CompleteStartup. CompleteStartup
 * registers services and builds the binding manager and main window view model. It then either
 * runs a command-line file conversion or console session and shuts down, or shows the main window,
 * opens the firmware dialog and processes the arguments. The stored arguments, binding manager and
 * view model are shared across these methods, and OnExit tears down the application model and the
 * trace listener.
 */
using System;
using System.Windows;
using System.Linq;
using GarraRio.Wpf.MainView;

using Velbebex.ViewModels.MainWindow;
using Velbebex.MVVM.IoC;
using Velbebex.Interfaces.WindowServices;
using Velbebex.GarraRio.Bindings;
using Velbebex.MVVM.ViewLocation;
using Velbebex.Services.Analytics;
using Velbebex.ViewModels.Services.Lifetime;
using Velbebex.Services.PopupService;
using Velbebex.Mcp.GarraRio.ViewModelAutomation;

using Velbebex.Common.Types.Tracer;
using Velbebex.MVVM.Interfaces;
using System.Diagnostics;
using Velbebex.Helpers.Files;
using Velbebex.GarraRio.Reactive.SaveLoad;
using Converters;

namespace GarraRio.Wpf
{
    /// <summary>
    /// Interaction logic for App.xaml
    /// </summary>
    internal sealed partial class App : Application
    {
        private MainView.SplashScreen splash;
        /// <summary>
        /// Copy of the process arguments. It stays null when no arguments were given, which is why
        /// later checks test for null before indexing.
        /// </summary>
        private string[] LogArgs;
        private MainWindowViewModel MainWindowViewModel;
        private BindingManager BindingManager;

        protected override void OnStartup(StartupEventArgs e)
        {
            var t1 = DateTime.Now;
            #region Window Setup
            Velbebex.GarraRio.Statics.StartupGate.Current = new LoadingGate();

            if (e.Args?.Length > 0)
                LogArgs = e.Args.ToArray();

            base.OnStartup(e);

            Velbebex.ViewModels.Bootstrap.MinimalSetupForLogging();
            Velbebex.ViewModels.Bootstrap.LogApplicationNameOem();

            // A null or empty argument list fails the length test, so the splash is shown. It is
            // skipped only when the first argument is exactly "mcpserver".
            if (!(LogArgs?.Length > 0 && LogArgs[0] == "mcpserver"))
            {
                splash = new MainView.SplashScreen();
                splash.Show();
            }

            Velbebex.ViewModels.Bootstrap.LogInfo();
            Velbebex.ViewModels.Bootstrap.Initialise();
            // Passing t1 on lets the "ShowMainView" timed event measure from the very start of
            // OnStartup.
            CompleteStartup(t1);
            #endregion Window Setup
        }

        private void CompleteStartup(DateTime t1)
        {
            #region Initialisation
            AppBootstrap.Initialize();
            Velbebex.Services.Bootstrap.RegisterTypes();
            AppBootstrap.RegisterServices();
            Velbebex.ViewModels.Bootstrap.RegisterModelTypes();
            Velbebex.ViewModels.Bootstrap.Begin();
            Velbebex.GarraRio.Bootstrap.CreateDeviceController();
            Velbebex.GarraRio.Bootstrap.CreateMcpController();
            BindingManager = Velbebex.GarraRio.Bootstrap.CreateBindingManager();
            MainWindowViewModel = new MainWindowViewModel();
            // Gives the MCP automation layer the same view model instance that the main window is
            // built with below.
            McpViewModelBootstrap.SetMainWindowViewModel(MainWindowViewModel);
            #endregion Initialisation

            // Conversion mode needs both /c and /f plus at least one of /b or /t, in any order.
            // The file path is always read from index 1, so for "/c in.dat /f /b" the path is
            // "in.dat" with the /b flag true and the /t flag false.
            if (LogArgs != null && LogArgs.Contains("/c") && LogArgs.Contains("/f")
                && (LogArgs.Contains("/b") || LogArgs.Contains("/t")))
            {
                var converter = new FileConverter();
                ReactiveTracer.WriteLine(TraceLevel.Info, $"Starting {converter}");
                var result = converter.ConvertInBackground(LogArgs[1], BindingManager.SetupDevices,
                    LogArgs.Contains("/b"), LogArgs.Contains("/t"));
                ReactiveTracer.WriteLine(TraceLevel.Info, $"Finished {converter} with result {result}");
                // Returning right after shutdown means no main window, popup service or firmware
                // dialog is created in this mode.
                ShutdownAfterCommandLine();
                return;
            }

            // Indexing LogArgs[0] cannot fail here, because LogArgs is only assigned when at least
            // one argument exists.
            if (LogArgs != null && LogArgs[0] == "cmdline")
            {
                var console = new ConsoleAttachment();
                ReactiveTracer.WriteLine(TraceLevel.Info, $"Starting {console}");
                console.RunAttached(LogArgs, BindingManager.SetupDevices);
                ReactiveTracer.WriteLine(TraceLevel.Info, $"Finished {console}");
                ShutdownAfterCommandLine();
                return;
            }

            var label = nameof(CompleteStartup);

            var timerService = VelbebexIoC.Default.Resolve<ISetHighPerformanceTimer>(label);
            // The timer service may not be registered, so the call is null-conditional.
            timerService?.SetResolution();

            var viewLocator = VelbebexIoC.Default.Resolve<IViewLocator>(label);
            var mainWindow = new MainWindow(MainWindowViewModel);
            viewLocator.MainView = mainWindow;

            // register the PopupService, which uses the user controls to display options as requested
            // from the view model to the user
            var workItem = VelbebexIoC.Default.Register<Velbebex.Services.PopupService.IPopupService, WpfPopupService>();
            // The popup service instance is created up front, before the main window is shown.
            workItem.PreCreateInstance();

            Application.Current.MainWindow = mainWindow;
            mainWindow.Show();
            // splash is null in "mcpserver" mode, hence the null-conditional close.
            splash?.Close();

            AnalyticsReporter.PostTimedEvent("ShowMainView", DateTime.Now - t1, "Main view has shown");

            // LogArgs is passed through even when null.
            Velbebex.GarraRio.Firmware.FirmwareManager.OpenFirmwareDialog(LogArgs, MainWindowViewModel.SetupDialogs, BindingManager.SetupDevices.DeviceSetup);

            if (LogArgs != null)
                ProcessStartupArguments(LogArgs);
        }

        /// <summary>
        /// Shared exit path for both command-line modes. It restores the timer resolution, then
        /// closes any splash and shuts the application down on the main thread through the
        /// synchronizer.
        /// </summary>
        void ShutdownAfterCommandLine()
        {
            var label = nameof(ShutdownAfterCommandLine);

            var timerService = VelbebexIoC.Default.Resolve<ISetHighPerformanceTimer>(label);
            timerService?.ResetMinResolution();

            var mainSync = VelbebexIoC.Default.Resolve<ISynchronizer>(label);
            mainSync.InvokeOnMainThread(() =>
            {
                splash?.Close();
                Application.Current.Shutdown();
            });
        }

        /// <summary>
        /// Closing the trace listener last keeps it open while the application model shutdown and
        /// base exit run.
        /// </summary>
        protected override void OnExit(ExitEventArgs e)
        {
            var label = nameof(OnExit);

            var timerService = VelbebexIoC.Default.Resolve<ISetHighPerformanceTimer>(label);
            timerService?.ResetMinResolution();

            var appModelService = VelbebexIoC.Default.Resolve<IApplicationModel>(label);
            appModelService.Shutdown();

            base.OnExit(e);

            if (ReactiveTracer.TraceListener != null)
                ReactiveTracer.TraceListener.Close();
        }

        private void GarraRioWPF_Exit(object sender, ExitEventArgs e)
        {
            MainWindowViewModel.Dispose();
        }

        /// <summary>
        /// Work is marshalled to the main thread. The window is activated for any argument list,
        /// but a file is opened only when there is exactly one argument. For example, "/c in.dat
        /// /f" only activates the window.
        /// </summary>
        public void ProcessStartupArguments(string[] args)
        {
            VelbebexIoC.Default.Resolve<ISynchronizer>("StartupArgs").InvokeOnMainThread(() =>
            {
                ActivateMainWindow();

                if (args.Length != 1)
                    return;

                var path = args[0];
                if (Velbebex.GarraRio.Statics.ExternalFiles.IsExternalFile(path))
                    OpenExternalFile(path);
                else
                    OpenDataFile(path);
            });
        }

        private void ActivateMainWindow()
        {
            var window = MainWindow;
            if (window == null)
                return;

            // When the window is shown minimised, it is restored according to its WindowState:
            // Normal uses ShowNormal, Maximized uses ShowMaximized, and Minimized is set back to
            // Normal. Activate then runs in every case.
            if (WindowExtensions.GetShowState(window) == WindowShowState.ShowMinimized)
            {
                if (window.WindowState == WindowState.Normal)
                    WindowExtensions.ShowWindow(window, WindowShowState.ShowNormal);

                if (window.WindowState == WindowState.Maximized)
                    WindowExtensions.ShowWindow(window, WindowShowState.ShowMaximized);

                if (window.WindowState == WindowState.Minimized)
                    window.WindowState = WindowState.Normal;
            }

            window.Activate();
        }

        private void OpenDataFile(string path)
        {
            // Starts at the default value and is passed by ref to the loader. The value it comes
            // back with is not used afterwards.
            GarraRioFileType fileType = default;
            BindingManager.SetupDevices.DeviceSetup.FileLoader.LoadFile(
                LoadFileSettings.CreateFromProgress(path, true), ref fileType, false);
        }

        private void OpenExternalFile(string path)
        {
            // External files are handed to the shared static handler rather than the device file
            // loader.
            Velbebex.GarraRio.Statics.ExternalFiles.OpenExternalFile(path);
        }
    }
}
