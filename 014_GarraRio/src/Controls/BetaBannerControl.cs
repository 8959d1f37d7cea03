/*
 * Extends Image with two dependency properties, each registered under a name read from the string
 * table: a resource identifier string that defaults to null, and a flag that defaults to false.
 */
using System.Windows;
using System.Windows.Controls;

using Converters;

namespace GarraRio.Wpf.Controls;

internal sealed class BetaBannerControl : Image
{
    public string ImageResourceId
    {
        get => (string)this.GetValue(ImageResourceIdProperty);
        set => this.SetValue(ImageResourceIdProperty, (object?)value);
    }

    /// <summary>
    /// Static field initializers run in textual order before any instance exists, so this field is
    /// set before the wrapper above can use it.
    /// </summary>
    public static readonly DependencyProperty ImageResourceIdProperty = DependencyProperty.Register(StringTable.GetString(58725), typeof(string), typeof(BetaBannerControl), new PropertyMetadata((object?)null));

    public static readonly DependencyProperty IsApplicableProperty = DependencyProperty.Register(StringTable.GetString(58870), typeof(bool), typeof(BetaBannerControl), new PropertyMetadata((object?)false));

    public bool IsApplicable
    {
        get => (bool)this.GetValue(IsApplicableProperty);
        set => this.SetValue(IsApplicableProperty, value);
    }

    public BetaBannerControl()
    {
    }
}
