/*
 * Sets up the application's IoC container and view-to-view-model mapping at startup. Initialize
 * registers the feature-flag provider, the fundamental types, locale and environment services and
 * a dispatcher-bound synchronizer, then turns on minimal logging when a marker file exists.
 * RegisterServices registers dialog, theme, clipboard, sound, icon and table-store services, then
 * calls RegisterViews, which maps each view model type to the WPF view or dialog adapter that
 * displays it. RegisterViews resolves the view locator that RegisterServices registers earlier in
 * the same call, so that order must stay. The synchronizer ties itself to the dispatcher of the
 * thread that calls Initialize.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Reactive.Concurrency;
using System.Windows.Threading;

using Velbebex.Common.Interfaces;
using Velbebex.Common.Localisation;
using Velbebex.Common.Types.Events;
using Velbebex.Common.Types.Oem;
using Velbebex.Interfaces;
using Velbebex.Interfaces.Analytics;
using Velbebex.Interfaces.Table;
using Velbebex.Interfaces.UI;
using Velbebex.MVVM.Interfaces;
using Velbebex.MVVM.IoC;
using Velbebex.Services;
using Velbebex.Services.Dialogs;
using Velbebex.Services.FeatureFlagging;
using Velbebex.Services.Themes;
using Velbebex.ViewModels;
using Velbebex.ViewModels.Actions.ActionCallbacks.CallbackItems.Options.ExportDecoder;
using Velbebex.ViewModels.Actions.ActionCallbacks.CallbackItems.Options.RunExternal;
using Velbebex.ViewModels.Actions.ActionCallbacks.CallbackItems.Options.Save;
using Velbebex.ViewModels.Actions.ActionCallbacks.CallbackItems.Options.Sounds;
using Velbebex.ViewModels.Actions.ActionEvents.Options.Masks;
using Velbebex.ViewModels.Actions.ActionEvents.Options.MeasurementLimit;
using Velbebex.ViewModels.Actions.ActionEvents.Options.SerialDecoding;
using Velbebex.ViewModels.ChannelOptions;
using Velbebex.ViewModels.Dialogs;
using Velbebex.ViewModels.Dialogs.ChannelSetup;
using Velbebex.ViewModels.Dialogs.File;
using Velbebex.ViewModels.Dialogs.File.RecentFiles;
using Velbebex.ViewModels.Dialogs.Overvoltage;
using Velbebex.ViewModels.Dialogs.Printing;
using Velbebex.ViewModels.Dialogs.ProbeMismatch;
using Velbebex.ViewModels.Dialogs.ZeroOffset;
using Velbebex.ViewModels.Feedback;
using Velbebex.ViewModels.MainWindow;
using Velbebex.ViewModels.Measurements;
using Velbebex.ViewModels.Measurements.MeasurementEditSettings.FailureLimits;
using Velbebex.ViewModels.ReferenceWaveforms;
using Velbebex.ViewModels.SaveFileProcess;
using Velbebex.ViewModels.SerialDecoding.Wizard.Configuration.AdvancedOptions;
using Velbebex.ViewModels.Services.Lifetime;
using Velbebex.ViewModels.Settings.Shortcuts;
using Velbebex.ViewModels.SetupWizard;
using Velbebex.ViewModels.Toolbars;
using Velbebex.ViewModels.VehicleDetails;

using PPS;

using Bootstrap = Velbebex.ViewModels.Bootstrap;

namespace Converters
{
    /// <summary>
    /// Static holder for startup registrations; its only state is the once-only guard for the
    /// synchronizer registration.
    /// </summary>
    internal static class AppBootstrap
    {
        /// <summary>
        /// Set to true after the first successful synchronizer registration; read and written only
        /// while SyncRoot is locked.
        /// </summary>
        private static bool synchronizerRegistered;
        /// <summary>
        /// Private lock object guarding synchronizerRegistered, so concurrent calls cannot both
        /// register a synchronizer.
        /// </summary>
        private static readonly object SyncRoot = new object();

        /// <summary>
        /// Runs the first stage of startup; it should run on the UI thread, because
        /// RegisterSynchronizer binds to the dispatcher of whichever thread calls it.
        /// </summary>
        public static void Initialize()
        {
            // Feature flagging
            FeatureFlag.RegisterAppConfigFeaturesFlagProvider();

            // Shared types are registered before the app-specific ones below.
            Bootstrap.RegisterFundamentalTypes();
            VelbebexIoC.Default.Register<ISystemLocaleResolver, SystemLocaleResolver>();
            VelbebexIoC.Default.Register<IEnvironment, AnalyticsEnvironment>();
            // Registers ISynchronizer once; later calls to Initialize skip this step because of
            // the guard inside.
            AppBootstrap.RegisterSynchronizer();

            // The path starts with a directory separator and has no drive, so on Windows it
            // resolves against the root of the current drive, giving e.g. \Velbebex
            // Technology\GarraRio 7 T&M Series\debug.log after Path.Combine.
            var debugLogPath = $"{Path.DirectorySeparatorChar}Velbebex Technology";
            // The file's contents are never read; only its presence decides whether minimal
            // logging is set up, and File.Exists returns false rather than throwing when the
            // folder is missing.
            if (File.Exists(Path.Combine(debugLogPath, "GarraRio 7 T&M Series", "debug.log")))
            {
                // Logging is set up before the trace line below, so that line goes through the
                // newly configured tracer.
                Bootstrap.MinimalSetupForLogging();
                Velbebex.Common.Types.Tracer.ReactiveTracer.WriteLine(TraceLevel.Info, "AppBootstrap", "Minimal logging enabled");
            }
        }
        /// <summary>
        /// Second startup stage: registers UI-facing services and then the view mappings, so
        /// IViewLocator must be registered before RegisterViews runs at the end.
        /// </summary>
        public static void RegisterServices()
        {
            // The factory builds a fresh NativeFileDialogService each time the container invokes
            // it, instead of leaving construction to the container.
            VelbebexIoC.Default.Register<INativeFileDialogService, NativeFileDialogService>()
                .Factory(delegate (Type _)
                {
                    var result = new NativeFileDialogService();
                    return result;
                });
            // These interface-to-implementation pairs have no factory, so the container constructs
            // the implementation itself.
            VelbebexIoC.Default.Register<INativeThemeResolver, NativeThemeResolver>();
            VelbebexIoC.Default.Register<IClipboard, ClipboardService>();
            VelbebexIoC.Default.Register<IOpenFileDialog, OpenFileDialogBase>();
            VelbebexIoC.Default.Register<ISaveFileDialog, SaveDialogAdapter>();
            VelbebexIoC.Default.Register<Velbebex.MVVM.ViewLocation.IViewLocator, Velbebex.MVVM.ViewLocation.ViewLocator>();
            VelbebexIoC.Default.Register<Velbebex.ViewModels.Services.Lifetime.IApplicationModel, ApplicationLifetime>();
            VelbebexIoC.Default.Register<ISoundFactory, SoundFactory>();
            VelbebexIoC.Default.Register<ISleepNotifier, SleepNotifier>();

            // Concrete types registered as themselves, resolvable by class rather than by
            // interface.
            VelbebexIoC.Default.Register<DockRequestRegister>();
            // Created once here and captured by both factories below, so BackendColumnStore and
            // ITableBackendStore resolve to the same object and share one column store.
            BackendColumnStore tableStore = new BackendColumnStore();
            VelbebexIoC.Default.Register<LozengeIconProvider>();
            VelbebexIoC.Default.Register<ThemedIconImageProvider>();
            VelbebexIoC.Default.Register<ThemedImageCache>();
            VelbebexIoC.Default.Register<SetupWizardState>();
            VelbebexIoC.Default.Register<OptionsPanelTabIconProvider>();
            // The event publisher is looked up by the name "App EventPublisher" only when the
            // factory runs, so that registration must exist by the first resolve of
            // IDialogService, not when this line executes.
            VelbebexIoC.Default.Register<IDialogService, DialogService>().Factory(delegate (Type _)
            {
                return new DialogService(VelbebexIoC.Default.Resolve<IEventPublisher>("App EventPublisher"));
            });
            VelbebexIoC.Default.Register<IMessageBoxService, DummyMessageBoxService>();
            VelbebexIoC.Default.Register<IFolderDialog, FolderBrowserDialogAdapter>();
            Velbebex.Interop.Windows.Bootstrap.RegisterTypes();
            VelbebexIoC.Default.Register<ExportFileSaveDialog>();
            VelbebexIoC.Default.Register<OpenTemplateFileDialog>();
            VelbebexIoC.Default.Register<MemberRequestRegister>();
            // Returns the captured tableStore instead of building a new store, keeping the
            // concrete-type resolution in step with the interface one.
            VelbebexIoC.Default.Register<BackendColumnStore>().Factory(delegate (Type _)
            {
                return tableStore;
            });
            // Same captured instance as above; a separate instance here would give two stores that
            // do not see each other's data.
            VelbebexIoC.Default.Register<ITableBackendStore, BackendColumnStore>().Factory(delegate (Type _)
            {
                return tableStore;
            });
            Velbebex.Mcp.GarraRio.ViewModelAutomation.McpViewModelBootstrap.RegisterTypes();
            // Must stay after the IViewLocator registration above, because RegisterViews resolves
            // the locator immediately.
            AppBootstrap.RegisterViews();
        }
        /// <summary>
        /// Maps each view model type to the view type the locator returns for it; called only from
        /// RegisterServices.
        /// </summary>
        private static void RegisterViews()
        {
            // Resolved by the name "ViewLocator"; all mappings below go into this one locator
            // instance.
            Velbebex.MVVM.ViewLocation.IViewLocator iviewLocator = VelbebexIoC.Default.Resolve<Velbebex.MVVM.ViewLocation.IViewLocator>("ViewLocator");
            iviewLocator.Register<MainWindowViewModel, GarraRio.Wpf.MainView.MainWindow>();
            iviewLocator.Register<ToolbarTrayViewModel, GarraRio.Wpf.Toolbars.ToolbarTrayView>();
            iviewLocator.Register<MessageViewModel, GarraRio.Wpf.Dialogs.MessageView>();
            iviewLocator.Register<ProgressViewModel, GarraRio.Wpf.Dialogs.ProgressView>();
            iviewLocator.Register<SpinnerViewModel, GarraRio.Wpf.Dialogs.SpinnerView>();
            iviewLocator.Register<ContinueViewModel, GarraRio.Wpf.Dialogs.ContinueView>();
            iviewLocator.Register<ConfirmationViewModel, GarraRio.Wpf.Dialogs.ConfirmationView>();
            iviewLocator.Register<ValidationConfirmationViewModel, GarraRio.Wpf.Dialogs.ValidationConfirmationView>();
            iviewLocator.Register<DeviceLostViewModel, GarraRio.Wpf.Dialogs.DeviceLostView>();
            iviewLocator.Register<VehicleDetailsPropertiesViewModel, GarraRio.Wpf.VehicleDetails.VehicleDetailsPropertiesView>();
            iviewLocator.Register<PowerIssuesViewModel, GarraRio.Wpf.Dialogs.PowerIssuesView>();
            iviewLocator.Register<FailureLimitsViewModel, GarraRio.Wpf.Measurements.FailureLimitsView>();
            // Lower and upper limit view models share the FailureLimitsViewBase view, so a change
            // to that view affects both.
            iviewLocator.Register<LowerLimitsViewModel, GarraRio.Wpf.Measurements.FailureLimitsViewBase>();
            iviewLocator.Register<UpperLimitsViewModel, GarraRio.Wpf.Measurements.FailureLimitsViewBase>();
            iviewLocator.Register<MeasurementEditSettingsViewModel, GarraRio.Wpf.Measurements.MeasurementEditSettingsView>();
            iviewLocator.Register<ChannelSetupViewModel, GarraRio.Wpf.Dialogs.ChannelSetup.ChannelSetupView>();
            iviewLocator.Register<FeedbackDialogViewModel, GarraRio.Wpf.Dialogs.FeedbackDialogView>();
            iviewLocator.Register<ChannelGroupViewModel, GarraRio.Wpf.ChannelOptions.ChannelGroupView>();
            iviewLocator.Register<PrintCallerViewModel, GarraRio.Wpf.Dialogs.Printing.PrintCallerView>();
            iviewLocator.Register<TabbedLightboxViewModel, GarraRio.Wpf.Dialogs.TabbedLightboxView>();
            // Some view models map to dialog adapter classes rather than WPF views, the same
            // adapters registered as dialog services in RegisterServices.
            iviewLocator.Register<OpenDialogViewModel, OpenFileDialogBase>();
            iviewLocator.Register<SaveDialogViewModel, SaveDialogAdapter>();
            iviewLocator.Register<FolderBrowserDialogViewModel, FolderBrowserDialogAdapter>();
            iviewLocator.Register<SaveFileActionDialogViewModel, SaveFileActionDialog>();
            iviewLocator.Register<OpenActionDialogViewModel, OpenActionFileDialog>();
            iviewLocator.Register<ExportDecoderActionDialogViewModel, ExportDecoderSaveFileDialog>();
            iviewLocator.Register<ExportFileDialogViewModel, ExportFileSaveDialog>();
            iviewLocator.Register<OpenTemplateFileDialogViewModel, OpenTemplateFileDialog>();
            iviewLocator.Register<OpenMaskFileDialogViewModel, OpenMaskFileDialog>();
            iviewLocator.Register<MeasurementsLoggingFilePathDialogViewModel, MeasurementsLoggingSaveDialog>();
            iviewLocator.Register<SelectFileOpenDialogViewModel, OpenFileDialogAdapter>();
            // The generic view model is closed over each file kind separately; ReferenceFileKind
            // and MeasurementFileKind need one mapping apiece, each pointing to the adapter with
            // the matching type argument.
            iviewLocator.Register<SelectFileSaveDialogViewModel<ReferenceFileKind>, SaveFileDialogAdapter<ReferenceFileKind>>();
            iviewLocator.Register<TestAndMeasurementDialogComponentViewModel, GarraRio.Wpf.SaveFileProcess.TestAndMeasurementDialogComponentView>();
            iviewLocator.Register<SelectFileSaveDialogViewModel<MeasurementFileKind>, SaveFileDialogAdapter<MeasurementFileKind>>();
            iviewLocator.Register<ProbeMismatchDialogViewModel, GarraRio.Wpf.Dialogs.ProbeMismatch.ProbeMismatchDialogView>();
            iviewLocator.Register<RecentFilesDialogViewModel, GarraRio.Wpf.Dialogs.RecentFiles.RecentFilesDialogView>();
            iviewLocator.Register<SaveCallbackLocationViewModel, GarraRio.Wpf.Actions.ActionCallbacks.Options.Save.SaveCallbackLocationView>();
            iviewLocator.Register<SaveCallbackSavePreferenceViewModel, GarraRio.Wpf.Actions.ActionCallbacks.Options.Save.SaveCallbackSavePreferenceView>();
            iviewLocator.Register<RunExternalCallbackLocationViewModel, GarraRio.Wpf.Actions.ActionCallbacks.Options.RunExternal.RunExternalCallbackLocationView>();
            iviewLocator.Register<RunExternalCallbackArgumentsViewModel, GarraRio.Wpf.Actions.ActionCallbacks.Options.RunExternal.RunExternalCallbackArgumentsView>();
            iviewLocator.Register<SoundCallbackSoundPreferenceViewModel, GarraRio.Wpf.Actions.ActionCallbacks.Options.Sounds.SoundCallbackSoundPreferenceView>();
            iviewLocator.Register<SoundCustomFilePreferenceViewModel, GarraRio.Wpf.Actions.ActionCallbacks.Options.Sounds.SoundCustomFilePreferenceView>();
            iviewLocator.Register<MaskEventSourcesViewModel, GarraRio.Wpf.Actions.ActionEvents.Options.MaskEventSourcesView>();
            iviewLocator.Register<SerialDecoderEventSourcesViewModel, GarraRio.Wpf.Actions.ActionEvents.Options.SerialDecoderEventSourcesView>();
            iviewLocator.Register<MeasurementLimitEventSourcesViewModel, GarraRio.Wpf.Actions.ActionEvents.Options.MeasurementLimitEventSourcesView>();
            iviewLocator.Register<SetupWizardViewModel, GarraRio.Wpf.SetupWizard.SetupWizardView>();
            iviewLocator.Register<SetupWizardItemViewModel, GarraRio.Wpf.SetupWizard.SetupWizardItemView>();
            iviewLocator.Register<ExportDecoderCallbackLocationViewModel, GarraRio.Wpf.Actions.ActionCallbacks.Options.ExportDecoder.ExportDecoderCallbackLocationView>();
            iviewLocator.Register<ExportDecoderCallbackSourcesViewModel, GarraRio.Wpf.Actions.ActionCallbacks.Options.ExportDecoder.ExportDecoderCallbackSourcesView>();
            iviewLocator.Register<AdvancedOptionItemViewModel, GarraRio.Wpf.SerialDecoding.Wizard.Configuration.AdvancedOptions.AdvancedOptionItemView>();
            iviewLocator.Register<ShortcutsItemViewModel, GarraRio.Wpf.Settings.Shortcuts.ShortcutsItemView>();
            iviewLocator.Register<ShortcutsCategoryViewModel, GarraRio.Wpf.Settings.Shortcuts.ShortcutsCategoryView>();
            iviewLocator.Register<UpdateDialogViewModel, GarraRio.Wpf.Dialogs.UpdateDialogView>();
            iviewLocator.Register<ReferenceWaveformAddSectionViewModel, GarraRio.Wpf.ReferenceWaveforms.ReferenceWaveformManageSectionView>();
            iviewLocator.Register<DeviceSelectionViewModel, GarraRio.Wpf.Dialogs.DeviceSelectionView>();
            iviewLocator.Register<AboutBoxViewModel, GarraRio.Wpf.Dialogs.AboutBoxView>();
            iviewLocator.Register<UsageStatisticsNotificationViewModel, GarraRio.Wpf.Dialogs.UsageStatisticsNotificationView>();
            iviewLocator.Register<OvervoltageResetConfirmationViewModel, GarraRio.Wpf.Dialogs.Overvoltage.OvervoltageResetConfirmationView>();
            // When the feature flag returns a non-empty string, IsEnabled decides with a default
            // of true; when it returns string.Empty, support for the OEM global report feature
            // decides instead.
            bool useExtendedVehicleDetails = FeatureFlag.GetValue(FeatureName.ExtendedVehicleDetails) != string.Empty
                ? FeatureFlag.IsEnabled(FeatureName.ExtendedVehicleDetails, true)
                : AppFeatures.FeatureSupported(FeaturesConstants.OEMGLOBALREPORT, true);
            // Only one of the two vehicle-details view models gets a view, so resolving a view for
            // the other one finds no mapping from this method.
            if (useExtendedVehicleDetails)
                iviewLocator.Register<ExtendedVehicleDetailsViewModel, GarraRio.Wpf.VehicleDetails.ExtendedVehicleDetailsView>();
            else
                iviewLocator.Register<VehicleDetailsViewModel, GarraRio.Wpf.VehicleDetails.VehicleDetailsView>();
            iviewLocator.Register<SaveFileProcessViewModel, GarraRio.Wpf.SaveFileProcess.SaveFileProcessView>();
            iviewLocator.Register<ZeroOffsetConfirmationViewModel, GarraRio.Wpf.Dialogs.ZeroOffset.ZeroOffsetConfirmationView>();
            iviewLocator.Register<ZeroOffsetResultsViewModel, GarraRio.Wpf.Dialogs.ZeroOffset.ZeroOffsetResultsView>();
        }
        /// <summary>
        /// Registers ISynchronizer once per process; the lock and flag make repeated or concurrent
        /// calls return without registering again.
        /// </summary>
        private static void RegisterSynchronizer()
        {
            // Locks on the static SyncRoot; the local copy refers to the same object, so every
            // caller contends on one lock.
            object potentialDeadlockAvoider = SyncRoot;
            lock (potentialDeadlockAvoider)
            {
                // On the second and later calls the flag is already true and the block is skipped,
                // keeping the first registration and its dispatcher.
                if (!synchronizerRegistered)
                {
                    // Dispatcher.CurrentDispatcher gives the dispatcher of the calling thread,
                    // creating one if that thread has none, and work posted through this scheduler
                    // is queued on it at Normal priority.
                    SynchronizationContextScheduler interactivePriority = new SynchronizationContextScheduler(new DispatcherSynchronizationContext(Dispatcher.CurrentDispatcher, DispatcherPriority.Normal));
                    SynchronizationContextScheduler contextScheduler = interactivePriority;
                    // The thread-pool scheduler is passed alongside the dispatcher scheduler, so
                    // the synchronizer receives both a dispatcher-bound and a thread-pool
                    // scheduler.
                    ThreadPoolScheduler poolScheduler = ThreadPoolScheduler.Instance;
                    VelbebexIoC container = VelbebexIoC.Default;
                    // Registration comes back as an options object, so the factory and
                    // pre-creation are configured on it rather than on the container.
                    IoCRegistrationOptions registration = container.Register<ISynchronizer, Velbebex.MVVM.Base.Synchronizer>();
                    Func<Type, object> factory = delegate (Type _)
                    {
                        // The factory closes over the two schedulers built above, so any instance
                        // it builds posts to the dispatcher captured on this call, whenever it is
                        // created.
                        return new Velbebex.MVVM.Base.Synchronizer(contextScheduler, poolScheduler, Bootstrap.SynchronizedExceptionHandler, 1);
                    };
                    // Both the factory and PreCreateInstance are applied to this one registration,
                    // the one made just above.
                    registration.Factory(factory).PreCreateInstance();
                    // Set only after the registration calls above return, so if one of them
                    // throws, the flag stays false and a later call tries again.
                    synchronizerRegistered = true;
                }
            }
        }
    }
}
