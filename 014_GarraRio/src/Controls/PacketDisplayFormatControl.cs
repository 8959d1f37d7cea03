/*
 * Holds the bindable state for choosing a packet display format: a title resource key, the list of
 * offered display types and the chosen type. All three are plain dependency properties with no
 * change callbacks, so the layout that shows and edits them comes from outside this class.
 */
using System.Collections.ObjectModel;
using System.Windows;
using System.Windows.Controls;
using Velbebex.MVVM.Extensions;

namespace GarraRio.Wpf.Controls;
internal class PacketDisplayFormatControl : UserControl
{
    public static DependencyProperty TitleResourceIdProperty = DependencyProperty.Register(
    nameof(TitleResourceId),
    typeof(string),
    typeof(PacketDisplayFormatControl),
    new PropertyMetadata());

    public string TitleResourceId
    {
        get => (string)GetValue(TitleResourceIdProperty);
        set => SetValue(TitleResourceIdProperty, value);
    }

    /// <summary>
    /// Starts as null until a collection is assigned or bound; because it is observable, adding or
    /// removing items updates bound lists in place.
    /// </summary>
    public static readonly DependencyProperty AvailableDisplayTypesProperty =
        DependencyProperty.Register(
            nameof(AvailableDisplayTypes),
            typeof(ObservableCollection<string>),
            typeof(PacketDisplayFormatControl),
            new PropertyMetadata(null)
        );

    public ObservableCollection<string> AvailableDisplayTypes
    {
        get => (ObservableCollection<string>)GetValue(AvailableDisplayTypesProperty);
        set => SetValue(AvailableDisplayTypesProperty, value);
    }

    /// <summary>
    /// BindsTwoWayByDefault means a binding that names no mode still writes a changed selection
    /// back to its source.
    /// </summary>
    public static readonly DependencyProperty DisplayTypeProperty =
        DependencyProperty.Register(
            nameof(DisplayType),
            typeof(string),
            typeof(PacketDisplayFormatControl),
            new FrameworkPropertyMetadata(
                defaultValue: null,
                flags: FrameworkPropertyMetadataOptions.BindsTwoWayByDefault
            )
        );

    public string DisplayType
    {
        get => (string)GetValue(DisplayTypeProperty);
        set => SetValue(DisplayTypeProperty, value);
    }
}
