/*
 * Code-behind for the serial decoding table contents view, exposing a ShowLabel dependency
 * property so bindings or styles can toggle the label; it defaults to true.
 */
using System.Windows;
using System.Windows.Controls;
using Velbebex.MVVM.Extensions;

namespace GarraRio.Wpf.SerialDecoding.Wizard.Display;

/// <summary>
///     Interaction logic for SerialDecodingTableContentsView.xaml.
/// </summary>
internal sealed partial class SerialDecodingTableContentsView
{
    /// <summary>
    /// The registered name is read from the ShowLabel property expression, so the dependency
    /// property and its CLR wrapper keep the same name if the property is renamed.
    /// </summary>
    public static readonly DependencyProperty ShowLabelProperty =
        DependencyProperty.Register(
            name: ExpressionExtensions
                          .GetPropertyNameFromTypedExpression<SerialDecodingTableContentsView>(
                                                                                               static instance => instance.ShowLabel),
            propertyType: typeof(bool),
            ownerType   : typeof(SerialDecodingTableContentsView),
            typeMetadata: new PropertyMetadata(defaultValue: true));

    public SerialDecodingTableContentsView()
    {
        this.InitializeComponent();
    }

    public bool ShowLabel
    {
        get => (bool)this.GetValue(SerialDecodingTableContentsView.ShowLabelProperty);
        set => this.SetValue(SerialDecodingTableContentsView.ShowLabelProperty, value);
    }
}
