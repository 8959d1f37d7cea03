/*
 * Pairs a display name with arbitrary content, which is either given directly or is a WPF control
 * whose own Name becomes the panel name.
 */
using NoiseVibrationHarshness.ViewModels.PowertrainEditor;
using System.Windows.Controls;

namespace NoiseVibrationHarshness.Views.PowertrainEditor;

public class PowertrainPanel
{
    public PowertrainPanel(string name, object content)
    {
        Name = name;
        Content = content;
    }
    
    public PowertrainPanel(System.Windows.Controls.Control control)
    {
        Name = control.Name;
        Content = control;
    }

    public string Name { get; init; }
    public object Content { get; init; }
}
