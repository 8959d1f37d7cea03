#nullable enable
using System.CodeDom.Compiler;
using System.ComponentModel;
using System.Diagnostics;
using System.Windows.Controls;
using System.Windows.Markup;

namespace GarraRio.Wpf.Graph;

/// <summary>
/// Interaction logic for RulersMeasurementView.xaml
/// </summary>
internal sealed class RulersMeasurementView : UserControl, System.Windows.Markup.IComponentConnector
{
    internal ListBox RulersList;

    internal ListBox CrossingPoints;

    private bool _contentLoaded;

    public RulersMeasurementView()
    {
        InitializeComponent();
    }

    /// <summary>
    /// InitializeComponent
    /// </summary>
    [DebuggerNonUserCode]
    [GeneratedCode("PresentationBuildTasks", "10.0.14.0")]
    public void InitializeComponent()
    {
        if (_contentLoaded)
        {
            return;
        }
        _contentLoaded = true;
        System.Uri resourceLocater = new System.Uri(Lookups.StringTable.GetString(50695), System.UriKind.Relative);
        System.Windows.Application.LoadComponent(this, resourceLocater);
    }

    [DebuggerNonUserCode]
    [GeneratedCode("PresentationBuildTasks", "10.0.14.0")]
    [EditorBrowsable(EditorBrowsableState.Never)]
    void System.Windows.Markup.IComponentConnector.Connect(
		int connectionId,
		object target)
    {
        switch ((connectionId))
        {
            case 1:
                RulersList = (ListBox)(target);
                break;
            case 2:
                CrossingPoints = (ListBox)(target);
                break;
            default:
                _contentLoaded = true;
                break;
        }
    }
}
