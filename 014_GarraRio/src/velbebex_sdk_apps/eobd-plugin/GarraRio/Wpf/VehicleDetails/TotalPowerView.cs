/*
 * Displays a user control whose content comes entirely from a markup resource loaded in the
 * constructor. It keeps no named elements, so connecting elements does nothing but reassign the
 * load flag.
 */
using System;
using System.CodeDom.Compiler;
using System.ComponentModel;
using System.Diagnostics;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Markup;

namespace GarraRio.Wpf.VehicleDetails;

internal sealed class TotalPowerView : global::System.Windows.Controls.UserControl, global::System.Windows.Markup.IComponentConnector
{
    private bool _contentLoaded;

    public TotalPowerView()
    {
        InitializeComponent();
    }

    /// <summary>
    /// Loads the markup at most once per instance. The flag is assigned from a table value before
    /// LoadComponent runs, so when that value is nonzero, later calls skip the load.
    /// </summary>
    [global::System.Diagnostics.DebuggerNonUserCode]
    [global::System.CodeDom.Compiler.GeneratedCode("PresentationBuildTasks", "10.0.14.0")]
    public void InitializeComponent()
    {
        if (!(_contentLoaded))
        {
            this._contentLoaded = global::Converters.ValueTable.GetInt(4) != 0;
            global::System.Uri resourceLocater = new global::System.Uri(
                global::Converters.StringTable.GetString(19979),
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
    /// Every connection id lands here and only reassigns the load flag, because this control stores
    /// no element in a field.
    /// </summary>
    [global::System.Diagnostics.DebuggerNonUserCode]
    [global::System.CodeDom.Compiler.GeneratedCode("PresentationBuildTasks", "10.0.14.0")]
    [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Never)]
    void global::System.Windows.Markup.IComponentConnector.Connect(int connectionId, object target)
    {
        this._contentLoaded = global::Converters.ValueTable.GetInt(4) != 0;
    }
}
