/*
 * Hides the labels of every HorizontalImageLabelledTableButton inside this toolbar when the
 * toolbar is narrower than a width read from ValueTable, and shows them otherwise.
 */
using System.Windows;
using System.Windows.Controls;
using Converters;
using GarraRio.Wpf.Controls.Buttons;

namespace GarraRio.Wpf.Awg;

/// <summary>
/// Interaction logic for AwgToolBarView.xaml
/// </summary>
internal sealed partial class AwgToolBarView : UserControl
{
    public AwgToolBarView()
    {
        InitializeComponent();
    }

    private void OnSizeChanged(object sender, SizeChangedEventArgs e)
    {
        var size = e.NewSize;

        // The comparison is strict, so a width equal to the table value keeps the labels visible.
        bool hideButtonLabels = size.Width < ValueTable.GetInt(187);

        foreach (var button in VisualTreeQueries.CollectDescendants<HorizontalImageLabelledTableButton>(this))
        {
            button.LabelVisibility = hideButtonLabels ? Visibility.Collapsed : Visibility.Visible;
        }
    }
}
