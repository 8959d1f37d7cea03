using System;
using System.Globalization;
using System.Reactive.Disposables;
using System.Windows;
using System.Windows.Controls;
using Velbebex.MVVM.Extensions;
using Velbebex.MVVM.IoC;
using Velbebex.MVVM.Resources;
using Velbebex.Services.Definitions;
using Velbebex.Services.Definitions.Buttons;
using static System.Windows.DependencyProperty;
using static Velbebex.MVVM.Extensions.ExpressionExtensions;

namespace GarraRio.Wpf.Controls.Buttons;

/// <summary>
/// Main base class for buttons with labels and images. This class provides the support for the label that sits alongside the image that sits on the
/// button. It provides the basic string support for this that such buttons are required to have.
/// </summary>
/// <seealso cref="ColourImageButton" />
internal class ColourImageLabelledButton : ColourImageButton
{
    #region Properties

    public static readonly DependencyProperty LabelHorizontalAlignmentProperty;
    public static readonly DependencyProperty LabelResourceIdProperty;
    public static readonly DependencyProperty LabelHeightProperty;
    public static readonly DependencyProperty LabelMarginProperty;
    public static DependencyProperty AlternateTitleResourceIdProperty;
    public static DependencyProperty ShowAlternateTitleProperty;
    public static DependencyProperty AlternateTitleTextStringProperty;
    public static DependencyProperty AlternateTitleFontSizeProperty;

    /// <summary>
    /// Holds at most one culture-change subscription per button. Clear disposes whatever it holds.
    /// </summary>
    protected readonly CompositeDisposable Subscriptions = new CompositeDisposable();
    /// <summary>
    /// Shared by all instances. It is assigned only in the static constructor.
    /// </summary>
    protected static Localizer ResourceLocalizer;
    protected static readonly DependencyPropertyKey LabelStringPropertyKey;
    protected static readonly DependencyPropertyKey LabelLocationPropertyKey;
    protected static readonly DependencyPropertyKey LabelHorizontalAlignmentPropertyKey;
    protected static readonly DependencyPropertyKey LabelHeightPropertyKey;
    protected static readonly DependencyPropertyKey LabelMaxWidthPropertyKey;
    protected static readonly DependencyPropertyKey LabelVerticalAlignmentPropertyKey;
    protected static readonly DependencyPropertyKey LabelFontSizePropertyKey;
    protected static readonly DependencyPropertyKey ImageLocationPropertyKey;
    public static DependencyProperty LabelStringProperty;
    public static readonly DependencyProperty LabelLocationProperty;
    public static readonly DependencyProperty LabelMaxWidthProperty;
    public static readonly DependencyProperty LabelFontSizeProperty;
    public static readonly DependencyProperty LabelVerticalAlignmentProperty;
    public static readonly DependencyProperty ImageLocationProperty;

    /// <summary>
    /// Gets or sets the label resource ID string.
    /// </summary>
    /// <remarks>
    /// This is the messagebox ID string for the string to have a language translation. This is the string that will be localized using
    /// the <see cref="Velbebex.MVVM.Resources.Localizer"/> object.
    /// </remarks>
    public string LabelResourceId
    {
        get => (string)GetValue(LabelResourceIdProperty);
        set => SetValue(LabelResourceIdProperty, value);
    }

    /// <summary>
    /// Gets the string that is shown by the label.
    /// </summary>
    /// <remarks>
    /// This is the localised value of the string contained within the <see cref="Velbebex.MVVM.Resources.Localizer"/> object that is to be shown
    /// first on the button and the subtitle.
    /// </remarks>
    public string LabelString
    {
        get => (string)GetValue(LabelStringProperty);
        protected set => SetValue(LabelStringPropertyKey, value);
    }

    /// <summary>
    /// Gets the location of the label that is contained on the button.
    /// </summary>
    /// <remarks>
    /// This is the where the label string will be placed within the button. If it is North, then it will be at the top; if it is West,
    /// it will be on the left; if it is East it will be on the right; and finally if it is South it will be at the bottom.
    /// </remarks>
    public Dock LabelLocation
    {
        get => (Dock)GetValue(LabelLocationProperty);
        protected set => SetValue(LabelLocationPropertyKey, value);
    }

    /// <summary>
    /// Gets the vertical alignment that will be applied to the label string.
    /// </summary>
    /// <remarks>
    /// This will be <see cref="System.Windows.VerticalAlignment.Top"/> if the <see cref="LabelLocation"/> is <see cref="Dock.Top"/>;
    /// <see cref="VerticalAlignment.Bottom"/> if the <see cref="LabelLocation"/> is <see cref="Dock.Bottom"/>; and if the
    /// <see cref="LabelLocation"/> is left or right it will be <see cref="VerticalAlignment.Center"/>.
    /// </remarks>
    public VerticalAlignment LabelVerticalAlignment
    {
        get => (VerticalAlignment)GetValue(LabelVerticalAlignmentProperty);
        protected set => SetValue(LabelVerticalAlignmentPropertyKey, value);
    }
         
    /// <summary>
    /// Gets the horizontal alignment that will be applied to the label string.
    /// </summary>
    /// <remarks>
    /// This will be <see cref="System.Windows.HorizontalAlignment.Stretch"/> if the <see cref="LabelLocation"/> is <see cref="Dock.Top"/>;
    /// <see cref="HorizontalAlignment.Left"/> if the <see cref="LabelLocation"/> is <see cref="Dock.Left"/>;
    /// <see cref="HorizontalAlignment.Right"/> if the <see cref="LabelLocation"/> is <see cref="Dock.Right"/>; and if the
    /// <see cref="LabelLocation"/> is bottom then it will be <see cref="HorizontalAlignment.Center"/>.
    /// </remarks>
    public HorizontalAlignment LabelHorizontalAlignment
    {
        get => (HorizontalAlignment)GetValue(LabelHorizontalAlignmentProperty);
        protected set => SetValue(LabelHorizontalAlignmentPropertyKey, value);
    }

    /// <summary>
    /// Gets or sets the height of the label.
    /// </summary>
    /// <remarks>
    /// This is mainly intended for bottom locations but also works for top. It
    /// provides a convenient way of sizing the labels to some desired height.
    /// </remarks>
    public double LabelHeight
    {
        get => (double)GetValue(LabelHeightProperty);
        // The setter writes through the key, so code can set LabelHeight, but styles and bindings
        // cannot target the read-only property.
        set => SetValue(LabelHeightPropertyKey, value);
    }

    /// <summary>
    /// Gets or sets the margin of the label.
    /// </summary>
    public Thickness LabelMargin
    {
        get => (Thickness)GetValue(LabelMarginProperty);
        set => SetValue(LabelMarginProperty, value);
    }


    /// <summary>
    /// Gets the maximum width that the label is allowed to be.
    /// </summary>
    /// <remarks>
    /// This is mainly intended for bottom locations but also works for top.
    /// </remarks>
    public double LabelMaxWidth
    {
        get => (double)GetValue(LabelMaxWidthProperty);
        // Settable through this setter only. SetValue with the public LabelMaxWidthProperty is
        // rejected because the property is read-only.
        set => SetValue(LabelMaxWidthPropertyKey, value);
    }

    /// <summary>
    /// Gets the font size that the label will use.
    /// </summary>
    /// <remarks>
    /// This is the font size that will be set against the text contained within the label. The default is the
    /// <see cref="Fonts.ExtraSmall"/> that is contained within the service definitions for editor fonts.
    /// </remarks>
    public double LabelFontSize
    {
        get => (double)GetValue(LabelFontSizeProperty);
        protected set => SetValue(LabelFontSizePropertyKey, value);
    }

    /// <summary>
    /// Gets the location of the image within the button.
    /// </summary>
    /// <remarks>
    /// The location of the image within the button. It defaults to <see cref="Dock.Left"/>.
    /// </remarks>
    public Dock ImageLocation
    {
        get => (Dock)GetValue(ImageLocationProperty);
        protected set => SetValue(ImageLocationPropertyKey, value);
    }

    public string AlternateTitleResourceId
    {
        get => (string)GetValue(AlternateTitleResourceIdProperty);
        set => SetValue(AlternateTitleResourceIdProperty, value);
    }

    /// <summary>
    /// Gets or sets a value indicating whether show alternate title.
    /// </summary>
    public bool ShowAlternateTitle
    {
        get => (bool)GetValue(ShowAlternateTitleProperty);
        set => SetValue(ShowAlternateTitleProperty, value);
    }

    public string AlternateTitleTextString
    {
        get => (string)GetValue(AlternateTitleTextStringProperty);
        set => SetValue(AlternateTitleTextStringProperty, value);
    }

    public double AlternateTitleFontSize
    {
        get => (double)GetValue(AlternateTitleFontSizeProperty);
        set => SetValue(AlternateTitleFontSizeProperty, value);
    }

    #endregion

    #region Methods

    static ColourImageLabelledButton()
    {
        // Resolved once for the whole type, before any property is registered. Every instance
        // reads its strings from this one shared localizer.
        ResourceLocalizer = VelbebexIoC.Default.Resolve<Localizer>("VelbebexMessageboxes");

        // Read-only properties keep their key protected, so only this class and subclasses can
        // write them. Each public DependencyProperty field is taken from its key and stays null
        // until that assignment runs.
        LabelStringPropertyKey = RegisterReadOnly(
            GetPropertyNameFromTypedExpression<ColourImageLabelledButton>(x => x.LabelString),
            typeof(string),
            typeof(ColourImageLabelledButton),
            new FrameworkPropertyMetadata(string.Empty));

        // The default "NotSet" does not raise OnLabelResourceIdChanged. LabelString therefore
        // stays empty until Loaded calls UpdateLabelString or the id is changed.
        LabelResourceIdProperty = Register(
            GetPropertyNameFromTypedExpression<ColourImageLabelledButton>(x => x.LabelResourceId),
            typeof(string),
            typeof(ColourImageLabelledButton),
            new PropertyMetadata("NotSet", OnLabelResourceIdChanged));

        LabelLocationPropertyKey = RegisterReadOnly(
            GetPropertyNameFromTypedExpression<ColourImageLabelledButton>(x => x.LabelLocation),
            typeof(Dock),
            typeof(ColourImageLabelledButton),
            new FrameworkPropertyMetadata(Dock.Bottom));

        LabelVerticalAlignmentPropertyKey = RegisterReadOnly(
            GetPropertyNameFromTypedExpression<ColourImageLabelledButton>(x => x.LabelVerticalAlignment),
            typeof(VerticalAlignment),
            typeof(ColourImageLabelledButton),
            new FrameworkPropertyMetadata(VerticalAlignment.Center));

        LabelHorizontalAlignmentPropertyKey = RegisterReadOnly(
            GetPropertyNameFromTypedExpression<ColourImageLabelledButton>(x => x.LabelHorizontalAlignment),
            typeof(HorizontalAlignment), 
            typeof(ColourImageLabelledButton),
            new FrameworkPropertyMetadata(HorizontalAlignment.Left));

        LabelHeightPropertyKey = RegisterReadOnly(
            GetPropertyNameFromTypedExpression<ColourImageLabelledButton>(x => x.LabelHeight),
            typeof(double),
            typeof(ColourImageLabelledButton),
            new FrameworkPropertyMetadata((double)ImageAndIconButtons.LabelHeight));

        // Taken from its key straight away rather than with the others below. The result is the
        // same as long as it follows the RegisterReadOnly call.
        LabelHeightProperty = LabelHeightPropertyKey.DependencyProperty;

        // Default margin is 2 on every side.
        LabelMarginProperty = Register(
            GetPropertyNameFromTypedExpression<ColourImageLabelledButton>(x => x.LabelMargin),
            typeof(Thickness),
            typeof(ColourImageLabelledButton),
            new FrameworkPropertyMetadata(new Thickness {Left = 2, Top =  2, Right = 2, Bottom = 2 }));

        // Maximum label width of 57 unless set through the CLR setter.
        LabelMaxWidthPropertyKey = RegisterReadOnly(
            GetPropertyNameFromTypedExpression<ColourImageLabelledButton>(x => x.LabelMaxWidth),
            typeof(double),
            typeof(ColourImageLabelledButton),
            new FrameworkPropertyMetadata(57.0));

        LabelFontSizePropertyKey = RegisterReadOnly(
            GetPropertyNameFromTypedExpression<ColourImageLabelledButton>(x => x.LabelFontSize),
            typeof(double),
            typeof(ColourImageLabelledButton),
            new FrameworkPropertyMetadata(Fonts.ExtraSmall));

        ImageLocationPropertyKey = RegisterReadOnly(
            GetPropertyNameFromTypedExpression<ColourImageLabelledButton>(x => x.ImageLocation),
            typeof(Dock),
            typeof(ColourImageLabelledButton),
            new FrameworkPropertyMetadata(Dock.Left));

        // These must follow the RegisterReadOnly calls above, because the getters read through
        // these fields.
        LabelStringProperty = LabelStringPropertyKey.DependencyProperty;
        LabelLocationProperty = LabelLocationPropertyKey.DependencyProperty;
        LabelVerticalAlignmentProperty = LabelVerticalAlignmentPropertyKey.DependencyProperty;
        LabelHorizontalAlignmentProperty = LabelHorizontalAlignmentPropertyKey.DependencyProperty;
        LabelMaxWidthProperty = LabelMaxWidthPropertyKey.DependencyProperty;
        LabelFontSizeProperty = LabelFontSizePropertyKey.DependencyProperty;
        ImageLocationProperty = ImageLocationPropertyKey.DependencyProperty;

        // There is no change callback. A new alternate title id only shows after the next Loaded
        // or culture change.
        AlternateTitleResourceIdProperty = Register(
            GetPropertyNameFromTypedExpression<ColourImageLabelledButton>(x => x.AlternateTitleResourceId),
            typeof(string),
            typeof(ColourImageLabelledButton),
            new PropertyMetadata("Titles.Mask"));

        ShowAlternateTitleProperty = Register(
           GetPropertyNameFromTypedExpression<ColourImageLabelledButton>(x => x.ShowAlternateTitle),
           typeof(bool),
           typeof(ColourImageLabelledButton),
           new PropertyMetadata(false));

        AlternateTitleTextStringProperty = Register(
            GetPropertyNameFromTypedExpression<ColourImageLabelledButton>(x => x.AlternateTitleTextString),
            typeof(string),
            typeof(ColourImageLabelledButton),
            new PropertyMetadata(string.Empty));

        AlternateTitleFontSizeProperty = Register(
            GetPropertyNameFromTypedExpression<ColourImageLabelledButton>(x => x.AlternateTitleFontSize),
            typeof(double),
            typeof(ColourImageLabelledButton),
            new PropertyMetadata(68.0));

    }
    public ColourImageLabelledButton()
    {

        // Subscribing here means culture changes made before the first Loaded still refresh the
        // strings.
        SubscribeToCultureChanges();
        // Every labelled button starts with a border 2 wide on each side.
        BorderThickness = new Thickness(2);
        Loaded += OnLoad;
        Unloaded += OnUnload;
    }
    
    /// <summary>
    /// Clear disposes the previous subscription before the new one is added. Calls from the
    /// constructor, Loaded and resource-id changes therefore never stack handlers, and
    /// OnCultureChanged runs once per culture change.
    /// </summary>
    protected void SubscribeToCultureChanges()
    {
        Subscriptions.Clear();
        Subscriptions.Add(ResourceLocalizer.CultureChanged.Subscribe(OnCultureChanged));
    }

    private void UpdateLabelString() => LabelString = ResourceLocalizer.GetString(LabelResourceId);

    private void UpdateAlternateTitleText() => AlternateTitleTextString = ResourceLocalizer.GetString(AlternateTitleResourceId);
    /// <summary>
    /// After an unload the button has no subscription. It resubscribes first and then refreshes
    /// both strings, so a culture change missed while unloaded still shows.
    /// </summary>
    private void OnLoad(object sender, RoutedEventArgs e)
    {
        SubscribeToCultureChanges();
        UpdateAlternateTitleText();
        UpdateLabelString();
    }



    /// <summary>
    /// A new id resubscribes and refreshes LabelString at once, without waiting for the next
    /// Loaded.
    /// </summary>
    private static void OnLabelResourceIdChanged(DependencyObject sender, DependencyPropertyChangedEventArgs e)
    {
        var button = sender as ColourImageLabelledButton;
        // Senders that are not labelled buttons are ignored.
        if (!(sender is ColourImageLabelledButton labelledButton)) return;
        labelledButton.SubscribeToCultureChanges();
        if (button == null) return;
        button.UpdateLabelString();
    }

    /// <summary>
    /// Detaches the handler from the shared localizer so an unloaded button is no longer called on
    /// culture changes. OnLoad restores it.
    /// </summary>
    private void OnUnload(object sender, RoutedEventArgs e) => Subscriptions.Clear();

    /// <summary>
    /// Both strings are re-read, because each resource id maps to a different text in the new
    /// culture.
    /// </summary>
    private void OnCultureChanged(CultureInfo cultureInfo)
    {
        UpdateLabelString();
        UpdateAlternateTitleText();
    }
    #endregion

}
