/*
 * Shows a vehicle's type, make, model, generation and year labels from a markup resource and
 * exposes a bool IsValidationRequired dependency property. The static constructor registers that
 * property before any instance exists. Each instance then loads its markup, during which Connect
 * fills the named fields, and then sets the property locally.
 */
using System;
using System.CodeDom.Compiler;
using System.ComponentModel;
using System.Diagnostics;
using System.Linq.Expressions;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Markup;

namespace GarraRio.Wpf.VehicleDetails;

internal sealed class VehicleTypeDetailsView : global::System.Windows.Controls.UserControl, global::System.Windows.Markup.IComponentConnector
{
    /// <summary>
    /// Backs IsValidationRequired. The getter can cast straight to bool because the property is
    /// registered with type bool.
    /// </summary>
    public static readonly DependencyProperty ValidationProperty;
    internal VehicleTypeDetailsView VehicleTypeControl;
    internal global::System.Windows.Controls.Label VehicleType;
    internal global::System.Windows.Controls.Grid LeftGrid;
    internal global::System.Windows.Controls.Label Make;
    internal global::System.Windows.Controls.Label Model;
    internal global::System.Windows.Controls.Grid RightGrid;
    internal global::System.Windows.Controls.Label Generation;
    internal global::System.Windows.Controls.Label Year;
    private bool _contentLoaded;

    /// <summary>
    ///     IsValidationRequired
    /// </summary>
    public bool IsValidationRequired
    {
        get => (bool)GetValue(ValidationProperty);
        set => SetValue(ValidationProperty, value);
    }

    static VehicleTypeDetailsView()
    {
        // The metadata default applies to every instance that has no other value, and a nonzero
        // test on the index 1 table value decides it.
        ValidationProperty = DependencyProperty.Register(
                                                     global::Converters.StringTable.GetString(20258),
                                                     typeof(bool), typeof(VehicleTypeDetailsView),
                                                     new PropertyMetadata(
                                                                          global::Converters.ValueTable.GetInt(1) != 0));
    }

    public VehicleTypeDetailsView()
    {
        InitializeComponent();
        // Setting the value after the markup loads gives each instance a local value equal to the
        // default, which outranks style setters for this property. A binding or value assigned
        // later by the user of the control still replaces it.
        SetValue(ValidationProperty, global::Converters.ValueTable.GetInt(1) != 0);
    }

    /// <summary>
    /// Loads the markup once per instance. The flag is assigned before LoadComponent, which calls
    /// Connect for each named element.
    /// </summary>
    [global::System.Diagnostics.DebuggerNonUserCode]
    [global::System.CodeDom.Compiler.GeneratedCode("PresentationBuildTasks", "10.0.14.0")]
    public void InitializeComponent()
    {
        if (!(_contentLoaded))
        {
            this._contentLoaded = global::Converters.ValueTable.GetInt(4) != 0;
            global::System.Uri resourceLocater = new global::System.Uri(
                global::Converters.StringTable.GetString(20179),
                (global::System.UriKind)global::Converters.ValueTable.GetInt(3));
            global::System.Windows.Application.LoadComponent(this,
                resourceLocater);
        }
    }

    [global::System.Diagnostics.DebuggerNonUserCode]
    [global::System.CodeDom.Compiler.GeneratedCode("PresentationBuildTasks", "10.0.14.0")]
    internal global::System.Delegate _CreateDelegate(global::System.Type delegateType, string handler)
    {
        return global::System.Delegate.CreateDelegate(delegateType, this, handler);
    }

    /// <summary>
    /// Ids are shifted by the base table value to cases 0 to 7, in the same order as the fields
    /// above; for example, the base plus 3 fills Make. Any other id only reassigns the load flag.
    /// </summary>
    [global::System.Diagnostics.DebuggerNonUserCode]
    [global::System.CodeDom.Compiler.GeneratedCode("PresentationBuildTasks", "10.0.14.0")]
    [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Never)]
    void global::System.Windows.Markup.IComponentConnector.Connect(int connectionId, object target)
    {
        switch (connectionId - global::Converters.ValueTable.GetInt(4))
        {
            case 0:
            this.VehicleTypeControl = ((VehicleTypeDetailsView)(target));
            break;
            case 1:
            this.VehicleType = ((global::System.Windows.Controls.Label)(target));
            break;
            case 2:
            this.LeftGrid = ((global::System.Windows.Controls.Grid)(target));
            break;
            case 3:
            this.Make = ((global::System.Windows.Controls.Label)(target));
            break;
            case 4:
            this.Model = ((global::System.Windows.Controls.Label)(target));
            break;
            case 5:
            this.RightGrid = ((global::System.Windows.Controls.Grid)(target));
            break;
            case 6:
            this.Generation = ((global::System.Windows.Controls.Label)(target));
            break;
            case 7:
            this.Year = ((global::System.Windows.Controls.Label)(target));
            break;
            default:
            this._contentLoaded = global::Converters.ValueTable.GetInt(4) != 0;
            break;
        }
    }
}
