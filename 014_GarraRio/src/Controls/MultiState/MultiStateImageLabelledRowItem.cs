namespace GarraRio.Wpf.Controls.MultiState
{
    using System;
    using System.Globalization;
    using System.Linq.Expressions;
    using System.Reactive.Disposables;
    using System.Windows;
    using System.Windows.Controls;

    using Velbebex.MVVM.Extensions;
    using Velbebex.MVVM.Resources;


    /// <summary>
    ///     Internal class defining a row item with image and label control.
    /// </summary>
    /// <seealso cref="GarraRio.Wpf.Controls.MultiState.MultiStateRowItemBase" />
    internal sealed class MultiStateImageLabelledRowItem : MultiStateRowItemBase
    {
        #region Public Fields

        /// <summary>
        ///     Identifies the <see cref="HasLabel" /> dependency property
        /// </summary>
        public static DependencyProperty HasLabelProperty =
            DependencyProperty.Register(
                ((Expression<Func<MultiStateImageLabelledRowItem, object>>)(o => o.HasLabel)).GetPropertyNameFromTypedExpression(),
                typeof(bool),
                typeof(MultiStateImageLabelledRowItem),
                new PropertyMetadata(true));

        /// <summary>
        ///     Identifies the <see cref="LabelResourceId" /> dependency property
        /// </summary>
        public static readonly DependencyProperty LabelResourceIdProperty =
            DependencyProperty.Register(
                ((Expression<Func<MultiStateImageLabelledRowItem, object>>)(o => o.LabelResourceId)).GetPropertyNameFromTypedExpression(),
                typeof(string),
                typeof(MultiStateImageLabelledRowItem),
                new PropertyMetadata(null, OnLabelResourceIdChanged));

        /// <summary>
        ///     Identifies the <see cref="LabelString" /> dependency property key.
        /// </summary>
        public static readonly DependencyPropertyKey LabelStringPropertyKey =
            DependencyProperty.RegisterReadOnly(
                ((Expression<Func<MultiStateImageLabelledRowItem, object>>)(o => o.LabelString)).GetPropertyNameFromTypedExpression(),
                typeof(string),
                typeof(MultiStateImageLabelledRowItem),
                new FrameworkPropertyMetadata(""));

        /// <summary>
        ///     Identifies the <see cref="LabelString" /> dependency property
        /// </summary>
        public static DependencyProperty LabelStringProperty = LabelStringPropertyKey.DependencyProperty;

        /// <summary>
        ///     Identifies the <see cref="LabelLocation" /> dependency property
        /// </summary>
        public static readonly DependencyProperty LabelLocationProperty =
            DependencyProperty.Register(
                ((Expression<Func<MultiStateImageLabelledRowItem, object>>)(o => o.LabelLocation)).GetPropertyNameFromTypedExpression(),
                typeof(Dock),
                typeof(MultiStateImageLabelledRowItem),
                new FrameworkPropertyMetadata(Dock.Left));

        /// <summary>
        ///     Identifies the <see cref="LabelVerticalAlignment" /> dependency property
        /// </summary>
        public static readonly DependencyProperty LabelVerticalAlignmentProperty =
            DependencyProperty.Register(
                ((Expression<Func<MultiStateImageLabelledRowItem, object>>)(o => o.LabelVerticalAlignment)).GetPropertyNameFromTypedExpression(),
                typeof(VerticalAlignment),
                typeof(MultiStateImageLabelledRowItem),
                new FrameworkPropertyMetadata(VerticalAlignment.Center));

        /// <summary>
        ///     Identifies the <see cref="LabelHorizontalAlignment" /> dependency property
        /// </summary>
        public static readonly DependencyProperty LabelHorizontalAlignmentProperty =
            DependencyProperty.Register(
                ((Expression<Func<MultiStateImageLabelledRowItem, object>>)(o => o.LabelHorizontalAlignment)).GetPropertyNameFromTypedExpression(),
                typeof(HorizontalAlignment),
                typeof(MultiStateImageLabelledRowItem),
                new FrameworkPropertyMetadata(HorizontalAlignment.Left));

        /// <summary>
        ///     Identifies the <see cref="HasImage" /> dependency property
        /// </summary>
        public static DependencyProperty HasImageProperty =
            DependencyProperty.Register(
                ((Expression<Func<MultiStateImageLabelledRowItem, object>>)(o => o.HasImage)).GetPropertyNameFromTypedExpression(),
                typeof(bool),
                typeof(MultiStateImageLabelledRowItem),
                new PropertyMetadata(true));

        /// <summary>
        ///     Identifies the <see cref="ImageLocation" /> dependency property
        /// </summary>
        public static readonly DependencyProperty ImageLocationProperty =
            DependencyProperty.Register(
                ((Expression<Func<MultiStateImageLabelledRowItem, object>>)(o => o.ImageLocation)).GetPropertyNameFromTypedExpression(),
                typeof(Dock),
                typeof(MultiStateImageLabelledRowItem),
                new FrameworkPropertyMetadata(Dock.Left));

        /// <summary>
        ///     Identifies the <see cref="IconResourceId" /> dependency property
        /// </summary>
        public static readonly DependencyProperty IconResourceIdProperty =
            DependencyProperty.Register(
                ((Expression<Func<MultiStateImageLabelledRowItem, object>>)(o => o.IconResourceId)).GetPropertyNameFromTypedExpression(),
                typeof(string),
                typeof(MultiStateImageLabelledRowItem),
                new PropertyMetadata("Velbebex.Controls.Resources.Icons.Default.Empty"));

        /// <summary>
        ///     Identifies the <see cref="IsInverted" /> dependency property
        /// </summary>
        public static readonly DependencyProperty IsInvertedProperty =
            DependencyProperty.Register(
                ((Expression<Func<MultiStateImageLabelledRowItem, object>>)(o => o.IsInverted)).GetPropertyNameFromTypedExpression(),
                typeof(bool),
                typeof(MultiStateImageLabelledRowItem),
                new PropertyMetadata(false));

        /// <summary>
        ///     Identifies the <see cref="ImageWidth" /> dependency property
        /// </summary>
        public static readonly DependencyProperty ImageWidthProperty =
            DependencyProperty.Register(
                ((Expression<Func<MultiStateImageLabelledRowItem, object>>)(o => o.ImageWidth)).GetPropertyNameFromTypedExpression(),
                typeof(double),
                typeof(MultiStateImageLabelledRowItem),
                new FrameworkPropertyMetadata(24.0d));

        /// <summary>
        ///     Identifies the <see cref="ImageHeight" /> dependency property
        /// </summary>
        public static readonly DependencyProperty ImageHeightProperty =
            DependencyProperty.Register(
                ((Expression<Func<MultiStateImageLabelledRowItem, object>>)(o => o.ImageHeight)).GetPropertyNameFromTypedExpression(),
                typeof(double),
                typeof(MultiStateImageLabelledRowItem),
                new FrameworkPropertyMetadata(24.0d));

        /// <summary>
        ///     Identifies the <see cref="ImageMargin" /> dependency property
        /// </summary>
        public static readonly DependencyProperty ImageMarginProperty =
            DependencyProperty.Register(
                ((Expression<Func<MultiStateImageLabelledRowItem, object>>)(o => o.ImageMargin)).GetPropertyNameFromTypedExpression(),
                typeof(Thickness),
                typeof(MultiStateImageLabelledRowItem),
                new FrameworkPropertyMetadata(new Thickness(20, 2, 2, 2)));

        #endregion Public Fields

        #region Protected Fields

        /// <summary>
        ///     The composite disposable contaninig various bindings.
        /// </summary>
        protected readonly CompositeDisposable subscriptions = new CompositeDisposable();

        #endregion Protected Fields

        #region Public Constructors

        /// <summary>
        ///     Initializes a new instance of the <see cref="MultiStateImageLabelledRowItem" /> class.
        /// </summary>
        public MultiStateImageLabelledRowItem()
        {
            // The culture subscription follows Loaded and Unloaded. An item taken out of the tree
            // releases it, and one put back in subscribes again.
            this.Loaded += this.OnLoaded;
            this.Unloaded += this.OnUnloaded;
        }

        #endregion Public Constructors

        #region Event Handlers

        private void OnUnloaded(object sender, RoutedEventArgs e)
        {
            // Clear disposes the held subscriptions but leaves the composite usable, so a later
            // Loaded can add a new one.
            this.subscriptions.Clear();
        }

        private void OnLoaded(object sender, RoutedEventArgs e)
        {
            // Subscribing before reading the string means a culture change between the two steps
            // is not missed.
            this.SubscribeToCultureChanges();
            // Also picks up any culture change that happened while the item was unloaded.
            this.UpdateLabelString();
        }

        #endregion Event Handlers

        #region Public Properties

        /// <summary>
        ///     Gets or sets the flag whether the label control should be displayed on item.
        /// </summary>
        /// <value>
        ///     The flag of label control visibility.
        /// </value>
        public bool HasLabel
        {
            get { return (bool)this.GetValue(HasLabelProperty); }
            set { this.SetValue(HasLabelProperty, value); }
        }

        /// <summary>
        ///     Gets or sets the localiser resource identifier of the label string.
        /// </summary>
        /// <value>
        ///     The localiser resource identifier of the label string.
        /// </value>
        public string LabelResourceId
        {
            get { return (string)this.GetValue(LabelResourceIdProperty); }
            // Every change re-subscribes and reloads the label through OnLabelResourceIdChanged,
            // whether or not the item is loaded.
            set { this.SetValue(LabelResourceIdProperty, value); }
        }

        /// <summary>
        ///     Gets the label string from the localiser.
        /// </summary>
        /// <value>
        ///     The label string from the localiser.
        /// </value>
        public string LabelString
        {
            get { return (string)this.GetValue(LabelStringProperty); }
            // Only the read-only key can set this value. Calling SetValue with LabelStringProperty
            // itself throws for a read-only property.
            protected set { this.SetValue(LabelStringPropertyKey, value); }
        }

        /// <summary>
        ///     Gets or sets the location of label relative to image control
        /// </summary>
        /// <value>
        ///     The <see cref="Dock" /> property of the label control
        /// </value>
        public Dock LabelLocation
        {
            get { return (Dock)this.GetValue(LabelLocationProperty); }
            set { this.SetValue(LabelLocationProperty, value); }
        }

        /// <summary>
        ///     Gets or sets the <see cref="VerticalAlignment" /> of the label control.
        /// </summary>
        /// <value>
        ///     The <see cref="VerticalAlignment" /> of the label control.
        /// </value>
        public VerticalAlignment LabelVerticalAlignment
        {
            get { return (VerticalAlignment)this.GetValue(LabelVerticalAlignmentProperty); }
            set { this.SetValue(LabelVerticalAlignmentProperty, value); }
        }

        /// <summary>
        ///     Gets or sets the <see cref="HorizontalAlignment" /> of the label control.
        /// </summary>
        /// <value>
        ///     The <see cref="HorizontalAlignment" /> of the label control.
        /// </value>
        public HorizontalAlignment LabelHorizontalAlignment
        {
            get { return (HorizontalAlignment)this.GetValue(LabelHorizontalAlignmentProperty); }
            set { this.SetValue(LabelHorizontalAlignmentProperty, value); }
        }

        /// <summary>
        ///     Gets or sets the flag whether the image control should be displayed on item.
        /// </summary>
        /// <value>
        ///     The flag of image control visibility.
        /// </value>
        public bool HasImage
        {
            get { return (bool)this.GetValue(HasImageProperty); }
            set { this.SetValue(HasImageProperty, value); }
        }

        /// <summary>
        ///     Gets or sets the icon resource identifier.
        /// </summary>
        /// <value>
        ///     The icon resource identifier.
        /// </value>
        public string IconResourceId
        {
            get { return (string)this.GetValue(IconResourceIdProperty); }
            // The default is a named empty icon resource, so an item with no icon set still has an
            // id to resolve.
            set { this.SetValue(IconResourceIdProperty, value); }
        }

        /// <summary>
        ///     Gets or sets the flag whether the image is inverted upside down or not.
        /// </summary>
        /// <value>
        ///     The flag whether the image is inverted upside down or not.
        /// </value>
        public bool IsInverted
        {
            get { return (bool)this.GetValue(IsInvertedProperty); }
            set { this.SetValue(IsInvertedProperty, value); }
        }

        /// <summary>
        ///     Gets or sets the location of the image control.
        /// </summary>
        /// <value>
        ///     The <see cref="Dock" /> property of the image control.
        /// </value>
        public Dock ImageLocation
        {
            get { return (Dock)this.GetValue(ImageLocationProperty); }
            set { this.SetValue(ImageLocationProperty, value); }
        }

        /// <summary>
        ///     Gets or sets the width of the image control to be displayed.
        /// </summary>
        /// <value>
        ///     The width of the image control.
        /// </value>
        public double ImageWidth
        {
            get { return (double)this.GetValue(ImageWidthProperty); }
            // Defaults to 24.0, the same as ImageHeight.
            set { this.SetValue(ImageWidthProperty, value); }
        }

        /// <summary>
        ///     Gets or sets the height of the image control to be displayed.
        /// </summary>
        /// <value>
        ///     The height of the image control.
        /// </value>
        public double ImageHeight
        {
            get { return (double)this.GetValue(ImageHeightProperty); }
            set { this.SetValue(ImageHeightProperty, value); }
        }

        /// <summary>
        ///     Gets or sets the <see cref="Thickness" /> of margin around the image control.
        /// </summary>
        /// <value>
        ///     The <see cref="Thickness" /> of margin around the image control.
        /// </value>
        public Thickness ImageMargin
        {
            get { return (Thickness)this.GetValue(ImageMarginProperty); }
            // Defaults to 20 on the left and 2 on the other sides.
            set { this.SetValue(ImageMarginProperty, value); }
        }

        #endregion Public Properties

        #region Protected Methods

        /// <summary>
        ///     The OnLabelResourceIdChanged handler.
        /// </summary>
        /// <param name="d">The dependency object which raised the event.</param>
        /// <param name="e">The <see cref="DependencyPropertyChangedEventArgs" /> instance containing the event data.</param>
        private static void OnLabelResourceIdChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            // Any object other than this item type is ignored.
            if (!(d is MultiStateImageLabelledRowItem miri))
            {
                return;
            }

            // This runs even before Loaded. A subscription made here while unloaded stays until
            // the next Unloaded clears it.
            miri.SubscribeToCultureChanges();
            miri.UpdateLabelString();
        }

        /// <summary>
        ///     Subscribes to culture changes of the localiser.
        /// </summary>
        protected void SubscribeToCultureChanges()
        {
            // Clearing first keeps at most one culture subscription per item. OnLoaded and the id
            // change callback both call this, and without the clear the handlers would stack.
            this.subscriptions.Clear();
            // No ObserveOn is applied, so OnCultureChanged runs on whichever thread raises
            // CultureChanged.
            this.subscriptions.Add(MultiStateRowItemBase.Localizer.CultureChanged.Subscribe(this.OnCultureChanged));
        }

        #endregion Protected Methods

        #region Private Methods

        /// <summary>
        ///     Updates the label string from the localiser.
        /// </summary>
        private void UpdateLabelString()
        {
            // Runs on load, on each id change and on each culture change. The default
            // LabelResourceId is null and is passed to GetString as is.
            this.LabelString = MultiStateRowItemBase.Localizer.GetString(this.LabelResourceId);
        }

        /// <summary>
        ///     Called when [culture changed].
        /// </summary>
        /// <param name="o">The notification value.</param>
        private void OnCultureChanged(CultureInfo o)
        {
            // The culture argument is not used; the localizer is simply asked again for the
            // current string.
            this.UpdateLabelString();
        }

        #endregion Private Methods
    }
}
