/*
 * Shows one device as a list box item and defines two multi-value converters that pick the text to
 * show from the device state. Each time the item's data context changes, the item rebuilds the
 * ValueText binding. That binding feeds the localized MultiFormat string and the state's resource
 * key into LocalizedFormatConverter. The two converters return model or variant text and serial
 * text, and both treat a Closed device differently from an open one.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using Velbebex.ViewModels.Dialogs;
using Velbebex.MVVM.WPF.Converters;
using Velbebex.MVVM.WPF.Extensions;
using Velbebex.MVVM.Extensions;
using Converters;

namespace GarraRio.Wpf.Dialogs
{
    internal sealed partial class DeviceItemView : ListBoxItem
    {

        /// <summary>
        /// Null whenever the current data context is not a DeviceItemViewModel.
        /// </summary>
        DeviceItemViewModel? viewModel;

		public DeviceItemView()
		{
			this.InitializeComponent();
		}

        void OnDataContextChanged(object sender, System.Windows.DependencyPropertyChangedEventArgs e)
        {
            // The binding is replaced on every change, so it never stacks bindings. The as-cast
            // leaves the field null for any other data context type.
            this.viewModel = e.NewValue as DeviceItemViewModel;
            this.ValueText.SetBinding(TextBlock.TextProperty, new MultiBinding
            {
                Converter = new LocalizedFormatConverter(),
                Bindings =
                {
                    new Binding(nameof(GarraRio.Wpf.Resources.Strings.MultiFormat))
                    {
                        // The first binding reads the MultiFormat entry through the resource
                        // manager rather than a fixed string.
                        Source = new LocalizedData(GarraRio.Wpf.Resources.Strings.ResourceManager),
                    },
                    new Binding
                    {
                        Path = new PropertyPath(ExpressionExtensions.GetPropertyNameFromExpression(() => this.viewModel.DeviceState)),
                        Converter = new DeviceStateToTextConverter(),
                    }
                }
            });
        }
	}

    /// <summary>
    /// Expects values in the order model, variant, state. A null array or any count other than
    /// three gives null.
    /// </summary>
    internal sealed class ModelOrVariantConverter : System.Windows.Data.IMultiValueConverter
    {

        public object? Convert(object[]? values, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            if (values != null)
            {
                if (values.Length == 3)
                {
                    // Defaults to Closed, so a missing or non-state third value forces the model
                    // branch.
                    var state = Velbebex.GarraRio.Reactive.Enums.DeviceInstanceState.Closed;

                    object stateObj = values[2];
                    if (stateObj is Velbebex.GarraRio.Reactive.Enums.DeviceInstanceState deviceState)
                        state = deviceState;

                    // The variant is used only when it is present, is not "703" and the device is
                    // not Closed.
                    if (values[1] != null && values[1] as string != "703" && state != Velbebex.GarraRio.Reactive.Enums.DeviceInstanceState.Closed)
                    {
                        var variant = values[1] as string;
                        if (variant == null) return null;
                        // The replacements run in order. "2000a" becomes "1000a" first, so the
                        // later "2000" rule does not also rewrite it into "1000aa", and a plain
                        // "2000" becomes "1000a".
                        return variant.Replace("2000a", "1000a").Replace("2000", "1000a").Replace("3000d", "3000a").Replace("3000c", "3000b").Replace("enhanced", "enh").Replace("5000e", "5000d");
                    }

                    // The model path applies the same first four rewrites but not the "enhanced"
                    // or "5000e" ones.
                    var model = values[0] as string;
                    if (model == null) return null;
                    return model.Replace("2000a", "1000a").Replace("2000", "1000a").Replace("3000d", "3000a").Replace("3000c", "3000b");
                }
            }
            return null;
        }

        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }

    /// <summary>
    /// Expects values in the order serial, state. It returns the serial for a present serial on a
    /// non-Closed device, an empty string for a Closed device or a null serial, and null when the
    /// count is wrong or the second value is not a state.
    /// </summary>
    internal sealed class SerialConverter : IMultiValueConverter
    {
        public object Convert(object[]? values, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            if (values.Length == 2)
            {

                if (values[1] is Velbebex.GarraRio.Reactive.Enums.DeviceInstanceState stateObj)
                {
                    if (values[0] != null && stateObj != Velbebex.GarraRio.Reactive.Enums.DeviceInstanceState.Closed)
                    {
                        return values[0];
                    }
                    return String.Empty;
                }
            }
            return null;
        }

        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
