/*
 * Builds one MultiStateButton per string in ItemsSource and shows them as this control's children.
 * Each button holds a TextBlock whose text and font size come from multi-bindings that read the
 * TextBlock, shared application resources and the enclosing button. Each button's IsSelected is
 * bound to a property of this control, compared against the button's own value, and a click writes
 * that value to SelectedItem. The buttons are rebuilt when visibility changes, and also when the
 * localizer's culture changes while the control is loaded. The culture subscription is created on
 * Loaded and released on Unloaded.
 */
using System.Linq.Expressions;
using System.Reactive.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using Converters;
using GarraRio.Wpf.Controls.Buttons;
using GarraRio.Wpf.Helpers.Converters;
using GarraRio.Wpf.Helpers.Definitions;
using Velbebex.Helpers.Extensions;
using Velbebex.MVVM.Extensions;
using Velbebex.MVVM.IoC;
using Velbebex.MVVM.Resources;
using Velbebex.Services.Definitions;
using ExpressionExtensions = Velbebex.MVVM.Extensions.ExpressionExtensions;
namespace GarraRio.Wpf.Controls.MultiState;
internal sealed class TextWrappingMultiStateControl : WrappingMultiStateControl
{
    // Localizer
    private static readonly Localizer rm = VelbebexIoC.Default.Resolve<Localizer>(StringTable.GetString(40750));
    /// <summary>
    /// Null whenever the control is unloaded, so a non-null value means a culture subscription is
    /// active.
    /// </summary>
    private IDisposable? _cultureSubscription;

    // Dependency Properties
    public static readonly DependencyProperty SelectedItemProperty = DependencyProperty.Register(ExpressionExtensions.GetPropertyNameFromTypedExpression<TextWrappingMultiStateControl>(x => x.SelectedItem), typeof(string), typeof(TextWrappingMultiStateControl), new PropertyMetadata(null));

    /// <summary>
    /// With the default empty string, labels are the raw item values instead of localized text.
    /// </summary>
    public static readonly DependencyProperty ResourceIdBaseProperty = DependencyProperty.Register(ExpressionExtensions.GetPropertyNameFromTypedExpression<TextWrappingMultiStateControl>(x => x.ResourceIdBase), typeof(string), typeof(TextWrappingMultiStateControl), new PropertyMetadata(string.Empty));

    private readonly Style _buttonStyle = (Style)Application.Current.TryFindResource(StringTable.GetString(40451));
    private readonly Dimensions _dimensions = new();

    public TextWrappingMultiStateControl()
    {
        IsVisibleChanged += HandleVisibleChanged;
        // Loaded can fire more than once; the ??= keeps a single culture subscription instead of
        // stacking handlers.
        Loaded += (_, _) =>
        {
            _cultureSubscription ??= rm
                .CultureChanged
                .Subscribe(_ => RefreshItems());
        };
        Unloaded += (_, _) =>
        {
            // Setting the field back to null lets the next Loaded subscribe again.
            _cultureSubscription?.Dispose();
            _cultureSubscription = null;
        };
    }

    /// <summary>
    /// Rebuilds whenever visibility changes, in either direction.
    /// </summary>
    private void HandleVisibleChanged(object _, DependencyPropertyChangedEventArgs __)
    {
        RefreshItems();
    }

    public string? SelectedItem
    {
        get => (string?)GetValue(SelectedItemProperty);
        set => SetValue(SelectedItemProperty, value);
    }

    public string ResourceIdBase
    {
        get => (string)GetValue(ResourceIdBaseProperty);
        set => SetValue(ResourceIdBaseProperty, value);
    }

    public override void RefreshItems(bool showControl = true)
    {
        // A suspended control keeps its current children untouched.
        if (IsSuspended)
        {
            return;
        }

        // Removes the previous buttons first, so repeated refreshes replace them instead of adding
        // more.
        ClearChildren();

        // An ItemsSource that is null or not a sequence of strings leaves this list empty, so the
        // control ends up with no buttons.
        var values = new List<string>();
        // ReSharper disable once MergeCastWithTypeCheck
        if (ItemsSource is IEnumerable<string> casted)
        {
            values = casted.ToList();
        }

        var buttons = new List<MultiStateButton>();
        var index = 0;
        foreach (var value in values)
        {
            // With a non-empty ResourceIdBase, the text shown is the localizer's string for the
            // base with this value substituted in; otherwise the value itself is shown.
            var resourceId = string.IsNullOrEmpty(ResourceIdBase) ? value : LocalizeResourceId(ResourceIdBase, value);

            var textBlock = new TextBlock
            {
                VerticalAlignment = VerticalAlignment.Center,
                HorizontalAlignment = HorizontalAlignment.Stretch,
                TextAlignment = TextAlignment.Center,
                TextTrimming = TextTrimming.WordEllipsis
            };

            // EllipsizedTextConverter reads these inputs by position: [0] is the TextBlock, [1] is
            // the font size, [2] is the available width and [3] is the font scale, so the order of
            // the Add calls matters.
            var labelBinding = new MultiBinding
            {
                Converter = new EllipsizedTextConverter(),
                ConverterParameter = resourceId
            };
            // The TextBlock itself is passed so the converter can get its typeface and ellipsis
            // position.
            labelBinding.Bindings.Add(new Binding
            {
                RelativeSource = RelativeSource.Self
            });
            labelBinding.Bindings.Add(new Binding
            {
                Source = Application.Current.FindResource(StringTable.GetString(40685)),
                Path = new PropertyPath(StringTable.GetString(40629))
            });
            // This resolves only once the TextBlock is a button's content; until then the
            // converter receives no double and yields an empty string.
            labelBinding.Bindings.Add(new Binding
            {
                RelativeSource = new RelativeSource(RelativeSourceMode.FindAncestor, typeof(MultiStateButton), 1),
                Path = new PropertyPath(StringTable.GetString(40689))
            });
            labelBinding.Bindings.Add(new Binding
            {
                Source = Application.Current.FindResource(StringTable.GetString(40685)),
                Path = new PropertyPath(StringTable.GetString(40591))
            });
            BindingOperations.SetBinding(textBlock, TextBlock.TextProperty, labelBinding);

            // Takes the same inputs as the label binding, plus a property of the TextBlock
            // inserted at index 3, which moves the last resource value to index 4.
            var fontSizeBinding = new MultiBinding
            {
                Converter = new TextWidthToFontSizeConverter()
            };
            fontSizeBinding.Bindings.Add(new Binding
            {
                RelativeSource = RelativeSource.Self
            });
            fontSizeBinding.Bindings.Add(new Binding
            {
                Source = Application.Current.FindResource(StringTable.GetString(40685)),
                Path = new PropertyPath(StringTable.GetString(40629))
            });
            fontSizeBinding.Bindings.Add(new Binding
            {
                RelativeSource = new RelativeSource(RelativeSourceMode.FindAncestor, typeof(MultiStateButton), 1),
                Path = new PropertyPath(StringTable.GetString(40689))
            });
            fontSizeBinding.Bindings.Add(new Binding
            {
                RelativeSource = RelativeSource.Self,
                Path = new PropertyPath(StringTable.GetString(40626))
            });
            fontSizeBinding.Bindings.Add(new Binding
            {
                Source = Application.Current.FindResource(StringTable.GetString(40685)),
                Path = new PropertyPath(StringTable.GetString(40591))
            });
            BindingOperations.SetBinding(textBlock, TextBlock.FontSizeProperty, fontSizeBinding);

            // index++ numbers the buttons 0, 1, 2… in ItemsSource order.
            var multiStateButton = new MultiStateButton(index++)
            {
                Style = _buttonStyle,
                Content = textBlock,
                HorizontalContentAlignment = HorizontalAlignment.Stretch,
                VerticalContentAlignment = VerticalAlignment.Stretch,
                MinHeight = _dimensions.ControlHeight
            };

            // ParameterMatchConverter makes the button selected only when the ancestor's property
            // is a string equal to this button's value.
            var binding = new Binding
            {
                RelativeSource = new RelativeSource(RelativeSourceMode.FindAncestor, typeof(TextWrappingMultiStateControl), 1),
                Path = new PropertyPath(StringTable.GetString(40646)),
                Converter = new ParameterMatchConverter(),
                ConverterParameter = value
            };
            BindingOperations.SetBinding(multiStateButton, SelectedButton.IsSelectedProperty, binding);

            // Add click event handler to update the SelectedItem
            multiStateButton.Click += (_, _) =>
            {
                // Each iteration captures its own value, so every button writes its own item.
                SelectedItem = value;
            };

            buttons.Add(multiStateButton);
        }

        // All buttons are added in a single call after they are built.
        AddChild(buttons);
    }

    private static string LocalizeResourceId(string resourceIdBase, string value)
    {
        var resourceId = resourceIdBase.Replace(StringTable.GetString(40753), value);
        // The lookup uses the static localizer shared by every instance.
        return rm.GetString(resourceId);
    }
}
