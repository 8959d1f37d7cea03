/*
 * Adds a localized text label to the image button, together with label and image layout settings,
 * most of them read-only, that subclasses fix in their constructors. The label text comes from a
 * resource id. Setting LabelResourceId or loading the control subscribes to the shared localizer's
 * culture changes and reads the string for that id into LabelString, and each culture change reads
 * it again. Each instance keeps at most one culture subscription in its own disposable set. The
 * set is cleared before every new subscription and on Unloaded, so a control moved in and out of
 * the visual tree does not pile up handlers.
 */
using System;
using System.Linq.Expressions;
using System.Reactive.Disposables;
using System.Reactive.Linq;
using System.Reflection;
using System.Windows;
using System.Windows.Controls;
using Velbebex.MVVM.IoC;
using Velbebex.MVVM.Resources;
using Velbebex.Services.Definitions;
using Velbebex.Services.Definitions.Buttons;
using Velbebex.MVVM.Extensions;

namespace GarraRio.Wpf.Controls.Buttons
{
    internal abstract class ImageLabelledButton : ImageButton
    {
        /// <summary>
        /// Resolved once, when the class's static fields initialize, and shared by every instance;
        /// the container must be able to supply it before the first button is created.
        /// </summary>
        protected static Localizer Localizer = VelbebexIoC.Default.Resolve<Localizer>("VelbebexIoC.DefaultInstanceName");

        /// <summary>
        /// Clear disposes the held subscriptions but leaves the set usable, unlike Dispose, which
        /// is why SubscribeToLocalizer and OnUnloaded both call Clear.
        /// </summary>
        protected readonly CompositeDisposable Disposable = new CompositeDisposable();

        /// <summary>
        /// Holds the output of UpdateLabel. The key is protected, so the localized text can only be
        /// written from inside the class hierarchy, and it stays empty until the first update runs.
        /// </summary>
        protected static readonly DependencyPropertyKey LabelStringPropertyKey = DependencyProperty.RegisterReadOnly(
            (((Expression<Func<ImageLabelledButton, object>>) (o => o.LabelString)).GetPropertyNameFromTypedExpression<ImageLabelledButton>()),
            typeof (string),
            typeof (ImageLabelledButton),
            new FrameworkPropertyMetadata(""));

        /// <summary>
        /// Defaults to Dock.Right, the opposite side from ImageLocation's Dock.Left; subclasses
        /// such as the horizontal table button override it in their constructors.
        /// </summary>
        protected static readonly DependencyPropertyKey LabelLocationPropertyKey = DependencyProperty.RegisterReadOnly(
            (((Expression<Func<ImageLabelledButton, object>>) (o => o.LabelLocation)).GetPropertyNameFromTypedExpression<ImageLabelledButton>()),
            typeof (Dock),
            typeof (ImageLabelledButton),
            new FrameworkPropertyMetadata(Dock.Right));

        protected static readonly DependencyPropertyKey LabelVerticalAlignmentPropertyKey = DependencyProperty.RegisterReadOnly(
            (((Expression<Func<ImageLabelledButton, object>>) (o => o.LabelVerticalAlignment)).GetPropertyNameFromTypedExpression<ImageLabelledButton>()),
            typeof (VerticalAlignment),
            typeof (ImageLabelledButton),
            new FrameworkPropertyMetadata(VerticalAlignment.Center));

        protected static readonly DependencyPropertyKey LabelHorizontalAlignmentPropertyKey = DependencyProperty.RegisterReadOnly(
            (((Expression<Func<ImageLabelledButton, object>>) (o => o.LabelHorizontalAlignment)).GetPropertyNameFromTypedExpression<ImageLabelledButton>()),
            typeof (HorizontalAlignment),
            typeof (ImageLabelledButton),
            new FrameworkPropertyMetadata(HorizontalAlignment.Left));

        /// <summary>
        /// Positive infinity means the label width is not capped unless a subclass sets a limit.
        /// </summary>
        protected static readonly DependencyPropertyKey LabelMaxWidthPropertyKey = DependencyProperty.RegisterReadOnly(
            (((Expression<Func<ImageLabelledButton, object>>) (o => o.LabelMaxWidth)).GetPropertyNameFromTypedExpression<ImageLabelledButton>()),
            typeof (double),
            typeof (ImageLabelledButton),
            new FrameworkPropertyMetadata(Double.PositiveInfinity));


        protected static readonly DependencyPropertyKey LabelFontSizePropertyKey = DependencyProperty.RegisterReadOnly(
            (((Expression<Func<ImageLabelledButton, object>>) (o => o.LabelFontSize)).GetPropertyNameFromTypedExpression<ImageLabelledButton>()),
            typeof (double),
            typeof (ImageLabelledButton),
            new FrameworkPropertyMetadata(Fonts.ExtraSmall));

        protected static readonly DependencyPropertyKey ImageLocationPropertyKey = DependencyProperty.RegisterReadOnly(
            (((Expression<Func<ImageLabelledButton, object>>) (o => o.ImageLocation)).GetPropertyNameFromTypedExpression<ImageLabelledButton>()),
            typeof (Dock),
            typeof (ImageLabelledButton),
            new FrameworkPropertyMetadata(Dock.Left));

        /// <summary>
        /// The cast makes the shared label height a double, so the default matches the registered
        /// type.
        /// </summary>
        public static readonly DependencyProperty LabelHeightProperty = DependencyProperty.Register(
            (((Expression<Func<ImageLabelledButton, object>>) (o => o.LabelHeight)).GetPropertyNameFromTypedExpression<ImageLabelledButton>()),
            typeof (double),
            typeof (ImageLabelledButton),
            new FrameworkPropertyMetadata((double) ImageAndIconButtons.LabelHeight));

        /// <summary>
        /// The change callback fires only when the value actually changes. The default id itself
        /// triggers nothing, so the first label comes from OnLoaded.
        /// </summary>
        [Obfuscation(Exclude = true, ApplyToMembers = true, Feature = "all", StripAfterObfuscation = false)]
        public static readonly DependencyProperty LabelResourceIdProperty = DependencyProperty.Register(
            (((Expression<Func<ImageLabelledButton, object>>) (o => o.LabelResourceId)).GetPropertyNameFromTypedExpression<ImageLabelledButton>()), typeof (string),
            typeof (ImageLabelledButton), new PropertyMetadata("{}", OnLabelResourceIdChanged));

        public static readonly DependencyProperty LabelMarginProperty = DependencyProperty.Register(
            (((Expression<Func<ImageLabelledButton, object>>) (o => o.LabelMargin)).GetPropertyNameFromTypedExpression<ImageLabelledButton>()),
            typeof (Thickness),
            typeof (ImageLabelledButton),
            new FrameworkPropertyMetadata(new Thickness(5)));

        public static readonly DependencyProperty LabelTextTrimmingProperty = DependencyProperty.Register(
            (((Expression<Func<ImageLabelledButton, object>>) (o => o.LabelTextTrimming)).GetPropertyNameFromTypedExpression<ImageLabelledButton>()),
            typeof (TextTrimming),
            typeof (ImageLabelledButton),
            new FrameworkPropertyMetadata(TextTrimming.None));

        /// <summary>
        /// Loaded and Unloaded can each fire many times for one instance, so the subscription is
        /// built and torn down on each load rather than once here. The zero border is a local value
        /// set before any derived constructor runs, so a subclass can still assign its own border
        /// afterwards.
        /// </summary>
        protected ImageLabelledButton() {
            Loaded += OnLoaded;
            Unloaded += OnUnloaded;
            //In most use cases of these controls, they have a underlying radio button.  WPF by default draws a border that
            //This property effectivly stops that.  Not ideal wpf behaviour to remove border - but there's lots more.

            BorderThickness = new Thickness(0);
        }

        [Obfuscation(Exclude = true, ApplyToMembers = true, Feature = "all", StripAfterObfuscation = false)]
        private void OnUnloaded(object sender, RoutedEventArgs e) {
            // Disposing the subscription detaches this button from the shared localizer, which
            // would otherwise keep calling UpdateLabel on an unloaded control; the next Loaded
            // subscribes again.
            Disposable.Clear();
        }

        public TextTrimming LabelTextTrimming {
            get { return (TextTrimming) GetValue(LabelTextTrimmingProperty); }
            set { SetValue(LabelTextTrimmingProperty, value); }
        }

        [Obfuscation(Exclude = true, ApplyToMembers = true, Feature = "all", StripAfterObfuscation = false)]
        public string LabelResourceId {
            get { return (string) GetValue(LabelResourceIdProperty); }
            set { SetValue(LabelResourceIdProperty, value); }
        }

        public string LabelString {
            get { return (string) GetValue(LabelStringProperty); }
            protected set { SetValue(LabelStringPropertyKey, value); }
        }

        public Dock LabelLocation {
            get { return (Dock) GetValue(LabelLocationProperty); }
            protected set { SetValue(LabelLocationPropertyKey, value); }
        }

        public VerticalAlignment LabelVerticalAlignment {
            get { return (VerticalAlignment) GetValue(LabelVerticalAlignmentProperty); }
            protected set { SetValue(LabelVerticalAlignmentPropertyKey, value); }
        }

        public HorizontalAlignment LabelHorizontalAlignment {
            get { return (HorizontalAlignment) GetValue(LabelHorizontalAlignmentProperty); }
            protected set { SetValue(LabelHorizontalAlignmentPropertyKey, value); }
        }

        public double LabelMaxWidth {
            get { return (double) GetValue(LabelMaxWidthProperty); }
            // The setter is public but writes through the protected key. Code can assign the
            // value, but as a read-only property it cannot be set by styles or bindings.
            set { SetValue(LabelMaxWidthPropertyKey, value); }
        }

        public double LabelHeight {
            get { return (double) GetValue(LabelHeightProperty); }
            set { SetValue(LabelHeightProperty, value); }
        }

        public double LabelFontSize {
            get { return (double) GetValue(LabelFontSizeProperty); }
            protected set { SetValue(LabelFontSizePropertyKey, value); }
        }

        public Thickness LabelMargin {
            get { return (Thickness) GetValue(LabelMarginProperty); }
            set { SetValue(LabelMarginProperty, value); }
        }

        public static readonly DependencyProperty LabelVisibilityProperty = DependencyProperty.Register(
            ((Expression<Func<ImageLabelledButton, object>>) (o => o.LabelVisibility)).GetPropertyNameFromTypedExpression<ImageLabelledButton>(),
            typeof (Visibility),
            typeof (ImageLabelledButton),
            new UIPropertyMetadata(Visibility.Visible));

        public Visibility LabelVisibility {
            get { return (Visibility) GetValue(LabelVisibilityProperty); }
            set { SetValue(LabelVisibilityProperty, value); }
        }

        /// <summary>
        /// These public fields read the DependencyProperty of keys declared earlier. Static
        /// initializers run in text order, so moving any of them above its key would read a null
        /// key and throw during type initialization.
        /// </summary>
        public static readonly DependencyProperty ImageLocationProperty = ImageLocationPropertyKey.DependencyProperty;

        public Dock ImageLocation {
            get { return (Dock) GetValue(ImageLocationProperty); }
            protected set { SetValue(ImageLocationPropertyKey, value); }
        }

        public static readonly DependencyProperty LabelFontSizeProperty = LabelFontSizePropertyKey.DependencyProperty;

        [Obfuscation(Exclude = true, ApplyToMembers = true, Feature = "all", StripAfterObfuscation = false)]
        public static DependencyProperty LabelStringProperty = LabelStringPropertyKey.DependencyProperty;
        public static readonly DependencyProperty LabelLocationProperty = LabelLocationPropertyKey.DependencyProperty;
        public static readonly DependencyProperty LabelVerticalAlignmentProperty = LabelVerticalAlignmentPropertyKey.DependencyProperty;
        public static readonly DependencyProperty LabelHorizontalAlignmentProperty = LabelHorizontalAlignmentPropertyKey.DependencyProperty;
        public static readonly DependencyProperty LabelMaxWidthProperty = LabelMaxWidthPropertyKey.DependencyProperty;

        private static void OnLabelResourceIdChanged(DependencyObject sender, DependencyPropertyChangedEventArgs args) {
            var button = sender as ImageLabelledButton;
            var labelledButton = sender as ImageLabelledButton;
            // Property callbacks pass the changed object as a DependencyObject, so this check
            // returns early for anything that is not a labelled button.
            if (!(sender is ImageLabelledButton)) {
                return;
            }
            // Subscribing here, and not only in OnLoaded, keeps a button whose id is set before
            // loading in step with culture changes. The Clear inside SubscribeToLocalizer stops
            // this call and OnLoaded from subscribing twice.
            labelledButton.SubscribeToLocalizer();
            if (button != null) {
                button.UpdateLabel();
            }
        }

        /// <summary>
        /// Covers the default resource id, which raises no change callback, and reattaches the
        /// subscription that OnUnloaded removed.
        /// </summary>
        private void OnLoaded(object sender, RoutedEventArgs routedEventArgs) {
            SubscribeToLocalizer();
            UpdateLabel();
        }

        protected void SubscribeToLocalizer() {
            //If sender is already in a collection, we need to make sure that we dont attach twice to the CultureChanged observable.
            Disposable.Clear();
            // The culture value passed to the callback is ignored; the label is simply read again
            // for the current resource id.
            Disposable.Add(Localizer.CultureChanged.Subscribe(info => UpdateLabel()));
        }

        private void UpdateLabel() {
            // Writes through the read-only key; the text is whatever the shared localizer returns
            // for the current LabelResourceId.
            LabelString = Localizer.GetString(LabelResourceId);
        }
    }
}
