/*
 * Wires up the vibration analyser plug-in. A nested job runs one analysis request against the
 * shared signal history and tach controller, stores the outcome in the vibration settings and then
 * hands it to a callback. A configuration context registers the plug-in's services, view models,
 * wizard steps and views with the dependency-injection container. The powertrain editor is chosen
 * from the OEM settings and WPF availability, and the WPF views are registered only when WPF is
 * available.
 */
using MelnoZa.Common;
using QuavoRix;
using Velbebex.Automotive;
using Velbebex.Automotive.VehicleCommunicationInterfaceApi;
using Microsoft.Extensions.DependencyInjection;
using NoiseVibrationHarshness.AnalyserUnit;
using NoiseVibrationHarshness.Vibrations;
using MelnoZa.Common.Security;
using NoiseVibrationHarshness.Gui.ChannelSetup;
using NoiseVibrationHarshness.VehicleDetails;
using Velbebex.Collections;
using Velbebex.Common;
using Velbebex.Common.Dal;
using Velbebex.Common.Dal.DeviceProbes;
using Velbebex.Devices;
using Velbebex.VehicleCommunications;
using Velbebex.VehicleCommunications.FunctionLibraries;
using NoiseVibrationHarshness.Settings;
using NoiseVibrationHarshness.Tach;
using NoiseVibrationHarshness.ViewModels.PowertrainEditor;
using NoiseVibrationHarshness.ViewModels.PowertrainEditor.Wizard;
using NoiseVibrationHarshness.ViewModels.Tachometer;
using NoiseVibrationHarshness.ViewModels.Tachometer.Wizard;
using NoiseVibrationHarshness.Views.PowertrainEditor;
using NoiseVibrationHarshness.Views.Tachometer.Wizard;
using NoiseVibrationHarshness.Views.Tachometer;
using NoiseVibrationHarshness.Views.Dialogs.AdvancedOptions;
using NoiseVibrationHarshness.IntelligentProbes;
using NoiseVibrationHarshness.ViewModels.Dialogs.AdvancedOptions;
using NoiseVibrationHarshness.Wizards.PowertrainEditor;

namespace NoiseVibrationHarshness
{
    using Gui.NVHDatabase;
    using Gui.RecordAndAnalyze;
    using Gui.RecordAndAnalyze.Controls;
    using Microsoft.Extensions.Hosting;
    using VibrationAnalyserAllChannelResults = AnalyserUnit.VibrationAnalyserAllChannelResults;

    public partial class VibrationAnalyser : HellCatPlugIn, IVibrationAnalyserPlugin
    {
        /// <summary>
        /// A request is paired with the callback that is to receive its analysis result.
        /// </summary>
        public delegate void DataRequest(Request request, DataResult callback);

        /// <summary>
        /// Execute takes no inputs of its own, because it ignores its state argument, so the
        /// request, owner and callback fields must all be set before it runs.
        /// </summary>
        private sealed class AnalysisJob
        {
            public Request request;
            public VibrationAnalyser owner;
            public DataResult resultCallback;

            /// <summary>
            /// The callback runs from the finally block, so it fires once on every path: a null
            /// request, a cancelled request, a successful analysis, or an Analyse call that throws.
            /// In the throwing case the exception still propagates after the callback has run.
            /// </summary>
            internal void Execute(object? state)
            {
                // This stays null when the request is null, cancelled or fails, so in those cases
                // both the settings and the callback receive null.
                VibrationAnalyserAllChannelResults? analysis = null;
                try
                {
                    if (request != null)
                    {
                        // Cancellation is checked only once, before the analysis starts; a request
                        // cancelled after this point still runs to completion here.
                        if (!request.Cancelled)
                        {
                            analysis = owner.analysisEngine.Analyse(request, owner.interfaceManager.SignalHistory, owner.GetTachController());
                        }
                    }
                    else
                    {
                        Tracer.WriteError(@"VibrationAnalyser.OnDataRequest() : Expected non null parameter", string.Empty);
                    }
                }
                finally
                {
                    // The stored results are overwritten even with null, so a cancelled or failed
                    // request clears the previous result set. They are set before the callback so
                    // that code run by the callback already sees the new results.
                    owner.vibrationSettings.CurrentResultsSet = analysis;
                    resultCallback(analysis, request);
                }
            }
        }

        private sealed partial class ConfigurationContext
        {
            /// <summary>
            /// Services registered with AddSingleton share one instance across the container, for
            /// example the interface manager, tach controller and vibration settings. The view
            /// models and views are transient, so each resolve builds a fresh instance.
            /// </summary>
            internal void ConfigureServices(HostBuilderContext context, IServiceCollection services)
            {
                // Registers the existing Features instance itself, rather than a type for the
                // container to construct.
                services.AddSingleton(Features);

                services.AddSingleton<InterfaceManager>();
                services.AddSingleton<ITachController, TachController>();
                // This keyed registration can be resolved only by asking for
                // DeviceProbe.ChannelsOnScreenKey, and it yields the owner's property object.
                services.AddKeyedSingleton(DeviceProbe.ChannelsOnScreenKey, Owner.ChannelProbeStatusesProperty);
                services.AddSingleton<VibrationSettings>();
                services.AddSingleton<NoiseVibrationHarshness.Settings.IOemFeatures>(OemSettings);
                services.AddSingleton<IntelligentProbeConnectionManager>();
                services.AddSingleton<IPowertrain, Powertrain>();
                services.AddSingleton<AllowedIntelligentProbes>();
                services.AddSingleton<VciApiDetector>();
                // Transient, so every consumer that resolves the interface gets its own
                // WindowsVciFunctionLibrary.
                services.AddTransient<IVciFunctionLibrary, WindowsVciFunctionLibrary>();
                services.AddSingleton<VibrationController>();
                services.AddSingleton<NoiseVibrationHarshness.Settings.AdvancedOptions>();
                services.AddSingleton<VehicleTypeDefinitions>();

                // Each branch registers exactly one IPowertrainEditor singleton. The panel editor
                // needs both its OEM flag and WPF; without WPF the flag is ignored. For example,
                // with UsePanelPowertrainEditor true, WPF missing and UseAdvancedPowertrainEditor
                // false, the basic PowertrainEditorView is used.
                if (OemSettings.UsePanelPowertrainEditor && WpfSupport.IsAvailable)
                {
                    ConfigurePanelPowertrainEditor(services);
                }
                else
                {
                    if (OemSettings.UseAdvancedPowertrainEditor)
                    {
                        // The PowertrainCollection is registered only on the advanced-editor path,
                        // so other code paths cannot resolve it.
                        services.AddSingleton<PowertrainCollection>();
                        services.AddTransient<AdvancedPowertrainEditorViewModel>();
                        services.AddSingleton<IPowertrainEditor, AdvancedPowertrainEditorView>();
                    }
                    else
                    {
                        services.AddTransient<PowertrainEditorViewModel>();
                        services.AddSingleton<IPowertrainEditor, PowertrainEditorView>();
                    }
                }

                // The view models and wizard steps below are registered whatever the OEM settings
                // or WPF availability.
                services.AddTransient<ChannelOptions>();

                services.AddTransient<TachometerViewModel>();
                services.AddTransient<StaticRpmConfigurationViewModel>();
                services.AddTransient<AnalogSignalConfigurationViewModel>();
                services.AddTransient<ReferenceSpeedSourceSelectorViewModel>();
                services.AddTransient<ConnectionStatusViewModel>();
                services.AddTransient<EcuDataConfigurationViewModel>();

                services.AddTransient<EngineEditorViewModel>();
                services.AddTransient<TireEditorViewModel>();

                services.AddTransient<TachometerSelectionStageViewModel>();
                services.AddTransient<DiagnosticConnectStageViewModel>();
                services.AddTransient<EcuConfigurationStageViewModel>();
                services.AddTransient<AnalogSignalConfigurationStageViewModel>();
                services.AddTransient<StaticRpmConfigurationStageViewModel>();

                services.AddTransient<FilterOptionsViewModel>();
                services.AddTransient<FeatureOptionsViewModel>();
                services.AddTransient<VehicleCommunicationsOptionsViewModel>();
                services.AddTransient<FFTOptionsViewModel>();
                services.AddTransient<GraphOptionsViewModel>();

                services.AddTransient<DrivetrainInformationStageViewModel>();
                services.AddTransient<DifferentialStageViewModel>();
                services.AddTransient<GearingStageViewModel>();
                services.AddTransient<TireStageViewModel>();

                services.AddTransient<DifferentialStageView>();
                services.AddTransient<DrivetrainInformationStep>();
                services.AddTransient<EngineInformationStep>();
                services.AddTransient<GearingStageStep>();
                services.AddTransient<TireStageStep>();
                services.AddTransient<SensorPlacementStep>();
                services.AddTransient<ConnectAccelerometerStep>();
                services.AddTransient<SensorSelectionStep>();
                services.AddTransient<CompletedStageStep>();

                // Views that need WPF are registered only when it is available, so resolving one
                // of them without WPF fails inside the container.
                if (WpfSupport.IsAvailable)
                {
                    ConfigureWpfViews(services);
                }
            }

            /// <summary>The WPF views, and the WinForms wizard stages that host them (not under Mono: see <see cref="WpfSupport"/>).</summary>
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            private static void ConfigureWpfViews(IServiceCollection services)
            {
            // These registrations sit in a separate method marked non-inlined, so the WPF view
            // types are referenced only when this method is compiled, which happens only after the
            // WpfSupport check passes.
            services.AddTransient<TachometerView>();
            services.AddTransient<StaticRpmConfigurationView>();
            services.AddTransient<AnalogSignalConfigurationView>();
            services.AddTransient<ReferenceSpeedSourceSelectorView>();
            services.AddTransient<ConnectionStatusView>();
            services.AddTransient<EcuDataConfigurationView>();
            services.AddTransient<TachometerSelectionStageView>();
            services.AddTransient<DiagnosticConnectStageView>();
            services.AddTransient<EcuConfigurationStageView>();
            services.AddTransient<AnalogSignalConfigurationStageView>();
            services.AddTransient<StaticRpmConfigurationStageView>();
            services.AddTransient<FilterOptionsView>();
            services.AddTransient<FeatureOptionsView>();
            services.AddTransient<VehicleCommunicationsOptionsView>();
            services.AddTransient<AdvancedOptionsView>();
            services.AddTransient<FFTOptionsView>();
            services.AddTransient<GraphOptionsView>();
            }

            /// <summary>The powertrain editor of WPF panels (not under Mono: see <see cref="WpfSupport"/>).</summary>
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            private static void ConfigurePanelPowertrainEditor(IServiceCollection services)
            {
                // The host is the single IPowertrainEditor instance, while the panels and their
                // view models are transient and built fresh on each resolve.
                services.AddTransient<PanelPowertrainEditorView>();
                services.AddTransient<InternalCombustionEnginePanelView>();
                services.AddTransient<TirePanelView>();
                services.AddSingleton<IPowertrainEditor, PanelPowertrainEditorViewHost>();
                services.AddTransient<DrivetrainPanelView>();
                services.AddTransient<PanelPowertrainEditorViewModel>();
                services.AddTransient<InternalCombustionEnginePanelViewModel>();
                services.AddTransient<TirePanelViewModel>();
                services.AddTransient<DrivetrainPanelViewModel>();
            }
        }
    }
}
