/*
 * Turns a bound view model into a view by asking the IoC-resolved view locator to create the view
 * registered for the view model's runtime type.
 */
using System;
using System.Globalization;
using System.Windows;
using System.Windows.Data;

using Velbebex.MVVM.Base;
using Velbebex.MVVM.IoC;
using Velbebex.MVVM.ViewLocation;

namespace GarraRio.Wpf.Helpers.Converters;

internal sealed class ViewModelBaseToRegisteredControl : IValueConverter
{
    /// <summary>
    /// Resolved once per converter instance, under the ViewLocator name.
    /// </summary>
    private readonly IViewLocator _viewLocator = VelbebexIoC.Default.Resolve<IViewLocator>(nameof(ViewLocator));

    public object Convert(
        object value,
        Type targetType,
        object parameter,
        CultureInfo culture)
    {
        if (value is not ViewModelBase viewModel) return null;

        // The as-cast yields null when the created object is not a UIElement, the same result as
        // non-view-model input.
        return _viewLocator.CreateView(viewModel.GetType()) as UIElement;
    }

    public object ConvertBack(
        object value,
        Type targetType,
        object parameter,
        CultureInfo culture) => throw new NotImplementedException();
}
