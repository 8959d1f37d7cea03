namespace MelnoZa.Common;

using MelnoZa.Common.Controls;

/// <summary>View a bar graph wpf control.</summary>
/// <seealso cref="BarGraphView{T}" />
public class BarGraphView : BarGraphView<object>
{
    /// <summary>Initializes a new instance of the <see cref="BarGraphView"/> class.</summary>
    public BarGraphView()
    {
    }
}
