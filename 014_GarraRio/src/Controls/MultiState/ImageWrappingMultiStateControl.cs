/*
 * Builds a wrapping row of icon buttons, one per string in ItemsSource; clicking a button stores
 * its string in SelectedItem. Every visibility change triggers a rebuild. A rebuild clears the
 * children and the image list, then for each item creates a ThemedImage whose resource id is
 * ResourceIdBase with the item substituted. It wraps that image in a MultiStateButton and binds
 * the button's selection to SelectedItem. Each image's state is bound through IconStateConverter
 * to its button's flags, and setting IconState pushes a state onto every image from the latest
 * rebuild.
 */
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using Converters;
using GarraRio.Wpf.Controls.Buttons;
using GarraRio.Wpf.Helpers.Definitions;
using Velbebex.MVVM.Extensions;
using Velbebex.Services.Themes;

namespace GarraRio.Wpf.Controls.MultiState;

/// <summary>
/// Wrapping multi-state selector showing one themed icon button per item,
/// with settable resource, state, and size settings.
/// </summary>
internal sealed class ImageWrappingMultiStateControl : WrappingMultiStateControl
{
    #region Private Fields

    /// <summary>
    /// Images from the latest rebuild only, cleared at the start of each rebuild, so ChangeState
    /// reaches only the current buttons.
    /// </summary>
    private readonly List<ThemedImage> _themedImages = [];

    /// <summary>
    /// Declared before the dependency property fields because static initializers run in textual
    /// order, and the IconHeight and IconWidth defaults read it.
    /// </summary>
    private static readonly Dimensions _dimensions = new();

    /// <summary>
    /// Looked up once per instance from application resources; when the key is missing this is null
    /// and the buttons keep their default style.
    /// </summary>
    private readonly Style? _modeButtonStyle =
        (Style?)Application.Current.TryFindResource(
            "multiStateButtonStyle");

    #endregion

    public ImageWrappingMultiStateControl()
    {
        IsVisibleChanged += ImageMultiStateSelector_IsVisibleChanged;
    }

    private void ImageMultiStateSelector_IsVisibleChanged(
        object sender, DependencyPropertyChangedEventArgs e)
    {
        // Runs on both showing and hiding, so every visibility flip rebuilds all buttons and
        // bindings.
        RefreshItems(true);
    }

    public string SelectedItem
    {
        get => (string)GetValue(SelectedItemProperty);
        set => SetValue(SelectedItemProperty, value);
    }

    public string ResourceIdBase
    {
        get => (string)GetValue(ResourceIdBaseProperty);
        set => SetValue(ResourceIdBaseProperty, value);
    }

    public int IconHeight
    {
        get => (int)GetValue(IconHeightProperty);
        set => SetValue(IconHeightProperty, value);
    }

    public int IconWidth
    {
        get => (int)GetValue(IconWidthProperty);
        set => SetValue(IconWidthProperty, value);
    }

    public ThemedIconState IconState
    {
        get => (ThemedIconState)GetValue(IconStateProperty);
        set => SetValue(IconStateProperty, value);
    }

    public static readonly DependencyProperty SelectedItemProperty =
        DependencyProperty.Register(
            ExpressionExtensions.GetPropertyNameFromTypedExpression<
                ImageWrappingMultiStateControl>(
                    owner => owner.SelectedItem),
            typeof(string),
            typeof(ImageWrappingMultiStateControl),
            new PropertyMetadata(null));

    public static readonly DependencyProperty ResourceIdBaseProperty =
        DependencyProperty.Register(
            ExpressionExtensions.GetPropertyNameFromTypedExpression<
                ImageWrappingMultiStateControl>(
                    owner => owner.ResourceIdBase),
            typeof(string),
            typeof(ImageWrappingMultiStateControl),
            new PropertyMetadata(string.Empty));

    public static readonly DependencyProperty IconHeightProperty =
        DependencyProperty.Register(
            ExpressionExtensions.GetPropertyNameFromTypedExpression<
                ImageWrappingMultiStateControl>(
                    owner => owner.IconHeight),
            typeof(int),
            typeof(ImageWrappingMultiStateControl),
            new PropertyMetadata(_dimensions.ControlHeight));

    public static readonly DependencyProperty IconWidthProperty =
        DependencyProperty.Register(
            ExpressionExtensions.GetPropertyNameFromTypedExpression<
                ImageWrappingMultiStateControl>(
                    owner => owner.IconWidth),
            typeof(int),
            typeof(ImageWrappingMultiStateControl),
            new PropertyMetadata(_dimensions.ControlHeight));

    public static readonly DependencyProperty IconStateProperty =
        DependencyProperty.Register(
            ExpressionExtensions.GetPropertyNameFromTypedExpression<
                ImageWrappingMultiStateControl>(
                    owner => owner.IconState),
            typeof(ThemedIconState),
            typeof(ImageWrappingMultiStateControl),
            new PropertyMetadata(ThemedIconState.Unchecked, ChangeState));

    /// <summary>
    /// Overwrites CurrentState on each image built by the last rebuild; images created later take
    /// IconState at creation in GeneratedImage.
    /// </summary>
    private static void ChangeState(
        DependencyObject d, DependencyPropertyChangedEventArgs e)
    {
        if (e.NewValue is not ThemedIconState newState
            || d is not ImageWrappingMultiStateControl control)
        {
            return;
        }

        foreach (ThemedImage image in control._themedImages)
        {
            image.CurrentState = newState;
        }
    }

    #region Private Methods

    /// <summary>
    /// Rebuilds one icon button for each item of the items source.
    /// </summary>
    public override void RefreshItems(bool isEnabled = true)
    {
        ClearChildren();
        _themedImages.Clear();
        List<string> itemsList = [];

        // A source that is not a sequence of strings, or a null one, leaves the list empty and the
        // control with no buttons.
        if (ItemsSource is IEnumerable<string> itemsSource)
        {
            itemsList = itemsSource.ToList();
        }

        int index = 0;
        foreach (string item in itemsList)
        {
            // The per-iteration copy is what the selection binding and the click handler capture
            // for this button.
            string _tmpItem = item;
            ThemedImage image = GeneratedImage(
                ResourceIdBase, _tmpItem);
            _themedImages.Add(image);

            // The button receives its zero-based position, so the third item gets index 2.
            MultiStateButton button = new(index++)
            {
                Style = _modeButtonStyle,
                Content = image,
                HorizontalContentAlignment = HorizontalAlignment.Center,
                VerticalContentAlignment = VerticalAlignment.Center,
                MinHeight = _dimensions.ControlHeight
            };

            // Finds the nearest enclosing ImageWrappingMultiStateControl and passes SelectedItem
            // through ParameterMatchConverter with this button's item as parameter, so selection
            // state follows SelectedItem rather than clicks alone.
            Binding isSelectedBinding = new()
            {
                RelativeSource = new RelativeSource(
                    RelativeSourceMode.FindAncestor,
                    typeof(ImageWrappingMultiStateControl),
                    1),
                Path = new PropertyPath(nameof(SelectedItem)),
                Converter = new ParameterMatchConverter(),
                ConverterParameter = _tmpItem
            };
            BindingOperations.SetBinding(
                button, SelectedButton.IsSelectedProperty, isSelectedBinding);

            MultiBinding iconStateBinding = new()
            {
                Converter = new IconStateConverter()
            };

            // These four bindings search upward from the image for its MultiStateButton, so they
            // resolve only once the image sits inside the button as its content.
            Binding isEnabledBinding = new()
            {
                RelativeSource = new RelativeSource(
                    RelativeSourceMode.FindAncestor,
                    typeof(MultiStateButton),
                    1),
                Path = new PropertyPath("IsEnabled")
            };

            Binding selectedBinding = new()
            {
                RelativeSource = new RelativeSource(
                    RelativeSourceMode.FindAncestor,
                    typeof(MultiStateButton),
                    1),
                Path = new PropertyPath("IsSelected")
            };

            Binding isPressedBinding = new()
            {
                RelativeSource = new RelativeSource(
                    RelativeSourceMode.FindAncestor,
                    typeof(MultiStateButton),
                    1),
                Path = new PropertyPath("IsPressed")
            };

            Binding isMouseOverBinding = new()
            {
                RelativeSource = new RelativeSource(
                    RelativeSourceMode.FindAncestor,
                    typeof(MultiStateButton),
                    1),
                Path = new PropertyPath("IsMouseOver")
            };

            // Order matters: IconStateConverter reads index 0 as enabled, 1 as selected, 2 as
            // pressed and 3 as mouse-over.
            iconStateBinding.Bindings.Add(isEnabledBinding);
            iconStateBinding.Bindings.Add(selectedBinding);
            iconStateBinding.Bindings.Add(isPressedBinding);
            iconStateBinding.Bindings.Add(isMouseOverBinding);

            BindingOperations.SetBinding(
                image, ThemedImageBase.CurrentStateProperty, iconStateBinding);

            // Setting SelectedItem here feeds back through every button's IsSelected binding, so
            // the highlight can move from the previous button to this one.
            button.Click += (s, e) => { SelectedItem = _tmpItem; };

            AddChild(button);
        }
    }

    private ThemedImage GeneratedImage(string resourceIdBase, string iconType)
    {
        // An empty or null ResourceIdBase yields a bare image with no resource, size or state set.
        if (string.IsNullOrEmpty(ResourceIdBase))
        {
            return new ThemedImage();
        }
        // Substitutes the item for the MODE token, for example "icon_MODE" with item "Grid" gives
        // "icon_Grid"; without the token, every button gets the same id.
        string resourceID = resourceIdBase.Replace("MODE", iconType);

        return new ThemedImage
        {
            IconResourceId = resourceID,
            Height = IconHeight,
            Width = IconWidth,
            CurrentState = IconState
        };
    }

    #endregion
}
