/*
 * Shows a vehicle's identity labels, engine and fuel labels, ECU labels and a notes box, all laid
 * out from a markup resource. The control decides once, on first load, whether it is visible. The
 * constructor loads the markup, during which Connect stores each named element in its field by
 * connection id, and then hooks Loaded. OnLoaded unhooks itself, reads a feature flag with a
 * fallback feature check, and sets Visibility from the automotive mode and that result.
 */
using System;
using System.CodeDom.Compiler;
using System.ComponentModel;
using System.Diagnostics;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Markup;
using Velbebex.Common.Types.Oem;
using Velbebex.Services.FeatureFlagging;

namespace GarraRio.Wpf.VehicleDetails;

internal sealed class VehicleDetailsPropertiesView : global::System.Windows.Controls.UserControl, global::System.Windows.Markup.IComponentConnector
{
    internal global::System.Windows.Controls.Grid VehicleDetailsControl;
    internal global::System.Windows.Controls.Grid TopGrid;
    internal global::System.Windows.Controls.Label RecentVehicles;
    internal global::System.Windows.Controls.Grid VehicleDetailsStackPanel;
    internal global::System.Windows.Controls.Grid LeftGrid;
    internal global::System.Windows.Controls.Label VehicleId;
    internal global::System.Windows.Controls.Label Make;
    internal global::System.Windows.Controls.Label Model;
    internal global::System.Windows.Controls.Label Generation;
    internal global::System.Windows.Controls.Label Year;
    internal global::System.Windows.Controls.Label Transmission;
    internal global::System.Windows.Controls.Label TestConditions;
    internal global::System.Windows.Controls.Grid RightGrid;
    internal global::System.Windows.Controls.Label EngineCode;
    internal global::System.Windows.Controls.Label PrimaryFuelType;
    internal global::System.Windows.Controls.Label SecondaryFuel;
    internal global::System.Windows.Controls.Label Cylinders;
    internal global::System.Windows.Controls.Label Configuration;
    internal global::System.Windows.Controls.Label EngineCapacityMetric;
    internal global::System.Windows.Controls.Label EngineCapacityImperial;
    internal global::System.Windows.Controls.Label ECUMake;
    internal global::System.Windows.Controls.Label ECUModel;
    internal global::System.Windows.Controls.Grid NotesGrid;
    internal global::System.Windows.Controls.TextBox NotesText;
    /// <summary>
    /// Guards InitializeComponent so that, once set, the markup is not loaded again into the same
    /// instance.
    /// </summary>
    private bool _contentLoaded;

    public VehicleDetailsPropertiesView()
    {
        InitializeComponent();
        // Loaded is hooked after InitializeComponent, so the visibility decision runs once the
        // control is ready and its named fields are filled.
        Loaded += OnLoaded;
    }

    private void OnLoaded(object sender,
        RoutedEventArgs e)
    {
        // Unhooking first makes the check run only on the first Loaded. A control that is removed
        // and added again keeps the visibility set here.
        Loaded -= OnLoaded;
        // When the flag has a non-empty stored value, the flag's own enabled state decides.
        // Otherwise the decision falls back to the application feature list. Both lookups use the
        // same flag index and take the same table value as their default.
        bool featureEnabled = FeatureFlag.GetValue((FeatureName)global::Converters.ValueTable.GetInt(8)) != string.Empty ?
            FeatureFlag.IsEnabled((FeatureName)global::Converters.ValueTable.GetInt(8), global::Converters.ValueTable.GetInt(1) != 0) :
            AppFeatures.FeatureSupported(global::Converters.StringTable.GetString(20319), global::Converters.ValueTable.GetInt(1) != 0);

        // Only automotive mode combined with the feature being off picks the value at index 1.
        // Every other case, including non-automotive mode, picks the value at index 3; for
        // example, automotive mode with the feature on gives the index 3 value.
        Visibility = (Visibility)(AutomotiveModeManager.IsAutomotive && !featureEnabled ? global::Converters.ValueTable.GetInt(1) : global::Converters.ValueTable.GetInt(3));
    }

    /// <summary>
    /// Loads the markup once per instance. The flag is assigned before LoadComponent, which builds
    /// the element tree from the resource URI and calls Connect for each named element.
    /// </summary>
    [global::System.Diagnostics.DebuggerNonUserCode]
    [global::System.CodeDom.Compiler.GeneratedCode("PresentationBuildTasks", "10.0.14.0")]
    public void InitializeComponent()
    {
        if (!(_contentLoaded))
        {
            this._contentLoaded = global::Converters.ValueTable.GetInt(4) != 0;
            global::System.Uri resourceLocater = new global::System.Uri(
                global::Converters.StringTable.GetString(18653),
                (global::System.UriKind)global::Converters.ValueTable.GetInt(3));
            global::System.Windows.Application.LoadComponent(this,
                resourceLocater);
        }
    }

    /// <summary>
    /// Builds a delegate of the requested type, bound to this instance, for the method named
    /// handler. Delegate.CreateDelegate throws if no matching method exists.
    /// </summary>
    [global::System.Diagnostics.DebuggerNonUserCode]
    [global::System.CodeDom.Compiler.GeneratedCode("PresentationBuildTasks", "10.0.14.0")]
    internal global::System.Delegate _CreateDelegate(global::System.Type delegateType, string handler)
    {
        return global::System.Delegate.CreateDelegate(delegateType, this, handler);
    }

    /// <summary>
    /// Subtracting the base table value turns connection ids into cases 0 to 23, in the same order
    /// as the fields above; for example, an id one above the base fills TopGrid. Any id outside
    /// that range only reassigns the load flag. Adding, removing or reordering named elements
    /// shifts these ids, so the cases must stay matched to the markup.
    /// </summary>
    [global::System.Diagnostics.DebuggerNonUserCode]
    [global::System.CodeDom.Compiler.GeneratedCode("PresentationBuildTasks", "10.0.14.0")]
    [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Never)]
    void global::System.Windows.Markup.IComponentConnector.Connect(int connectionId, object target)
    {
        switch (connectionId - global::Converters.ValueTable.GetInt(4))
        {
            case 0:
            this.VehicleDetailsControl = ((global::System.Windows.Controls.Grid)(target));
            break;
            case 1:
            this.TopGrid = ((global::System.Windows.Controls.Grid)(target));
            break;
            case 2:
            this.RecentVehicles = ((global::System.Windows.Controls.Label)(target));
            break;
            case 3:
            this.VehicleDetailsStackPanel = ((global::System.Windows.Controls.Grid)(target));
            break;
            case 4:
            this.LeftGrid = ((global::System.Windows.Controls.Grid)(target));
            break;
            case 5:
            this.VehicleId = ((global::System.Windows.Controls.Label)(target));
            break;
            case 6:
            this.Make = ((global::System.Windows.Controls.Label)(target));
            break;
            case 7:
            this.Model = ((global::System.Windows.Controls.Label)(target));
            break;
            case 8:
            this.Generation = ((global::System.Windows.Controls.Label)(target));
            break;
            case 9:
            this.Year = ((global::System.Windows.Controls.Label)(target));
            break;
            case 10:
            this.Transmission = ((global::System.Windows.Controls.Label)(target));
            break;
            case 11:
            this.TestConditions = ((global::System.Windows.Controls.Label)(target));
            break;
            case 12:
            this.RightGrid = ((global::System.Windows.Controls.Grid)(target));
            break;
            case 13:
            this.EngineCode = ((global::System.Windows.Controls.Label)(target));
            break;
            case 14:
            this.PrimaryFuelType = ((global::System.Windows.Controls.Label)(target));
            break;
            case 15:
            this.SecondaryFuel = ((global::System.Windows.Controls.Label)(target));
            break;
            case 16:
            this.Cylinders = ((global::System.Windows.Controls.Label)(target));
            break;
            case 17:
            this.Configuration = ((global::System.Windows.Controls.Label)(target));
            break;
            case 18:
            this.EngineCapacityMetric = ((global::System.Windows.Controls.Label)(target));
            break;
            case 19:
            this.EngineCapacityImperial = ((global::System.Windows.Controls.Label)(target));
            break;
            case 20:
            this.ECUMake = ((global::System.Windows.Controls.Label)(target));
            break;
            case 21:
            this.ECUModel = ((global::System.Windows.Controls.Label)(target));
            break;
            case 22:
            this.NotesGrid = ((global::System.Windows.Controls.Grid)(target));
            break;
            case 23:
            this.NotesText = ((global::System.Windows.Controls.TextBox)(target));
            break;
            default:
            this._contentLoaded = global::Converters.ValueTable.GetInt(4) != 0;
            break;
        }
    }
}
