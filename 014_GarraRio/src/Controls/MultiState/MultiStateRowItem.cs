namespace GarraRio.Wpf.Controls.MultiState
{
    using System;
    using System.Linq.Expressions;
    using System.Reactive.Linq;
    using System.Windows;
    using System.Windows.Controls;

    using Velbebex.MVVM.Extensions;
    using Velbebex.MVVM.Interfaces;
    using Velbebex.MVVM.IoC;


    /// <summary>
    ///     Internal class defining a multi state row item with customisable image control.
    /// </summary>
    /// <seealso cref="MultiStateRowItemBase" />
    internal class MultiStateRowItem : MultiStateRowItemBase
    {
        /// <summary>
        ///     The synchronizer used to observe culture changes on the main scheduler.
        /// </summary>
        protected static readonly ISynchronizer Synchronizer =
            VelbebexIoC.Default.Resolve<ISynchronizer>("VelbebexIoC.DefaultInstanceName");

        /// <summary>
        ///     Identifies the <see cref="PanelOrientation" /> dependency property
        /// </summary>
        internal static readonly DependencyProperty PanelOrientationProperty =
            DependencyProperty.Register(((Expression<Func<MultiStateRowItem, object>>) (obj => obj.PanelOrientation)).GetPropertyNameFromTypedExpression(),
                typeof(Orientation),
                typeof(MultiStateRowItem),
                new PropertyMetadata(Orientation.Horizontal));

        /// <summary>
        ///     Identifies the <see cref="BottomBorder" /> dependency property
        /// </summary>
        public static readonly DependencyProperty BottomBorderProperty =
            DependencyProperty.Register(
                ((Expression<Func<MultiStateRowItem, object>>)(obj => obj.BottomBorder)).GetPropertyNameFromTypedExpression(),
                typeof(bool),
                typeof(MultiStateRowItem),
                new FrameworkPropertyMetadata(false));

        /// <summary>
        ///     Identifies the <see cref="RightBorder" /> dependency property
        /// </summary>
        public static readonly DependencyProperty RightBorderProperty =
            DependencyProperty.Register(
                ((Expression<Func<MultiStateRowItem, object>>)(obj => obj.RightBorder)).GetPropertyNameFromTypedExpression(),
                typeof(bool),
                typeof(MultiStateRowItem),
                new FrameworkPropertyMetadata(false));

        /// <summary>
        ///     Identifies the <see cref="ResourceIdFormat" /> dependency property
        /// </summary>
        public static readonly DependencyProperty ResourceIdFormatProperty =
            DependencyProperty.Register(
                ((Expression<Func<MultiStateRowItem, object>>)(o => o.ResourceIdFormat)).GetPropertyNameFromTypedExpression(),
                typeof(string),
                typeof(MultiStateRowItem),
                new PropertyMetadata(null, OnResourceIdFormatChanged));

        /// <summary>
        ///     The label subscription.
        /// </summary>
        private IDisposable _labelSubscription;

        /// <summary>
        ///     Initializes a new instance of the <see cref="MultiStateRowItem" /> class.
        /// </summary>
        public MultiStateRowItem()
        {
            // A string DataContext becomes the item and its label. Any other value clears the
            // label only when an item was set before.
            this.DataContextChanged += (sender, args) =>
            {
                if (args.NewValue is string str)
                {
                    this.Item = str;

                    // One culture subscription is shared by every later string DataContext, until
                    // RemoveLabel disposes it.
                    if (this._labelSubscription == null)
                    {
                        // CreateLabel sets Content, so culture changes are moved onto the main
                        // scheduler before the label is rebuilt.
                        this._labelSubscription = Localizer.CultureChanged.ObserveOn(Synchronizer.MainScheduler)
                                                           .Subscribe(c => this.CreateLabel());
                    }

                    // Builds the label now rather than waiting for the next culture change.
                    this.CreateLabel();
                }
                else if (this.Item != null)
                {
                    // Item keeps its last string, so later non-string contexts call RemoveLabel
                    // again. The null-conditional dispose and the null reset make the repeat
                    // harmless.
                    this.RemoveLabel();
                }
            };
        }

        /// <summary>
        ///     Gets or sets the panel orientation.
        /// </summary>
        /// <value>
        ///     The panel orientation.
        /// </value>
        public Orientation PanelOrientation
        {
            get { return (Orientation) this.GetValue(PanelOrientationProperty); }
            set { this.SetValue(PanelOrientationProperty, value); }
        }

        /// <summary>
        ///     Gets or sets the bottom border.
        /// </summary>
        /// <value>
        ///     The bottom border.
        /// </value>
        public bool BottomBorder
        {
            get { return (bool)this.GetValue(BottomBorderProperty); }
            set { this.SetValue(BottomBorderProperty, value); }
        }

        /// <summary>
        ///     Gets or sets the right border.
        /// </summary>
        /// <value>
        ///     The right border.
        /// </value>
        public bool RightBorder
        {
            get { return (bool)this.GetValue(RightBorderProperty); }
            set { this.SetValue(RightBorderProperty, value); }
        }

        /// <summary>
        ///     Gets or sets the item.
        /// </summary>
        /// <value>The item.</value>
        public string Item { get; protected set; }

        /// <summary>
        /// The direct cast holds because the property is registered on this type, and only this
        /// type and its subclasses receive the callback.
        /// </summary>
        private static void OnResourceIdFormatChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            ((MultiStateRowItem) d).CreateLabel();
        }

        private void CreateLabel()
        {
            // Without both a format and an item, Content falls back to the raw item, which may be
            // null.
            if ((this.ResourceIdFormat != null) && (this.Item != null))
            {
                string text;
                try
                {
                    // Example: format "Mode.{0}.Label" with item "Auto" gives the resource key
                    // "Mode.Auto.Label". Only a FormatException, such as one from an unbalanced
                    // brace, falls back to the raw item; other exceptions propagate.
                    text = string.Format(this.ResourceIdFormat, this.Item);
                    this.Content = Localizer.GetObject(text);
                }
                catch (FormatException)
                {
                    this.Content = this.Item;

                    return;
                }

                return;
            }

            this.Content = this.Item;
        }

        private void RemoveLabel()
        {
            this._labelSubscription?.Dispose();
            // Reset to null so the next string DataContext subscribes afresh.
            this._labelSubscription = null;

            // Only Content is cleared. Item keeps its previous value.
            this.Content = null;
        }

        #region Public Properties

        /// <summary>
        ///     Gets or sets the localiser resource identifier format string.
        /// </summary>
        /// <value>The localiser resource identifier format string.</value>
        public string ResourceIdFormat
        {
            get { return (string) this.GetValue(ResourceIdFormatProperty); }
            set { this.SetValue(ResourceIdFormatProperty, value); }
        }

        #endregion Public Properties
    }
}
