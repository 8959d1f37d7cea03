namespace GarraRio.Wpf.Controls
{
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Media.Imaging;

    using Velbebex.Common.Types.Drawing;
    using Velbebex.MVVM.Extensions;
    using Velbebex.Services.Themes;

    /// <summary>
    /// A theme aware image, based on the setting of a static image via <see cref="ThemedImageBase.IconResourceId">IconResourceId</see>.
    /// </summary>
    /// <remarks>
    /// The source of the image is set according to dynamic themes, but works best if an <see cref="T:Velbebex.Services.Themes.ImageSources">image source</see>
    /// has been entered in the IoC container for the corresponding resource name and key.
    /// </remarks>
    /// <seealso cref="T:Velbebex.Services.Themes.ImageSources">ImageSources</seealso>
    internal abstract class ThemedImageBase : Image
    {
        #region Creation / destruction
        /// <summary>
        /// subscribe and unsubscribe register and remove a refresh callback, for example for theme
        /// changes. The instance subscribes immediately rather than waiting for Loaded, and follows
        /// Loaded and Unloaded after that.
        /// </summary>
        protected ThemedImageBase(System.Action<System.Action> subscribe, System.Action<System.Action> unsubscribe)
        {
            subscribe?.Invoke(this.RefreshImage);
            this.subscribe = subscribe;
            this.unsubscribe = unsubscribe;
            // Set even when subscribe is null, so the first Loaded after construction does not
            // subscribe a second time.
            this.isSubscribed = true;
            Unloaded += this.HandleUnloaded;
            Loaded += this.HandleLoaded;
            // This calls the abstract GetImage before any derived constructor body has run, so an
            // override must not rely on fields set there. IconResourceId still holds its default
            // here.
            this.RefreshImage();
        }

        private readonly System.Action<System.Action> subscribe = null;

        private readonly System.Action<System.Action> unsubscribe = null;

        private bool isSubscribed = false;

        /// <summary>
        /// After an unload and reload the image is refreshed, because whatever the callback reports
        /// may have changed while it was detached.
        /// </summary>
        private void HandleLoaded(object sender, RoutedEventArgs e)
        {
            if (this.isSubscribed)
            {
                return;
            }
            this.subscribe?.Invoke(this.RefreshImage);
            this.isSubscribed = true;
            this.RefreshImage();
        }

        private void HandleUnloaded(object sender, RoutedEventArgs e)
        {
            // The flag pairs each unsubscribe with an earlier subscribe, so repeated Unloaded
            // events unsubscribe only once.
            if (!this.isSubscribed)
            {
                return;
            }
            this.unsubscribe?.Invoke(this.RefreshImage);
            this.isSubscribed = false;
        }
        #endregion
        #region Properties

        /// <summary>The icon resource id dependency property</summary>
        public static readonly DependencyProperty IconResourceIdProperty = DependencyProperty.Register(ExpressionExtensions.GetPropertyNameFromTypedExpression<ThemedImageBase>(t1 => t1.IconResourceId), typeof(string), typeof(ThemedImageBase), new PropertyMetadata(ImageSources.InvalidImageResourceId, OnIconResourceIdChanged));

        /// <summary>The state property</summary>
        public static readonly DependencyProperty CurrentStateProperty = DependencyProperty.Register(ExpressionExtensions.GetPropertyNameFromTypedExpression<ThemedImageBase>(t1 => t1.CurrentState), typeof(ThemedIconState), typeof(ThemedImageBase), new PropertyMetadata(ThemedIconState.Disabled, OnCurrentStateChanged));

        /// <summary>The predetermined color property</summary>
        public static readonly DependencyProperty PredeterminedColorProperty = DependencyProperty.Register(ExpressionExtensions.GetPropertyNameFromTypedExpression<ThemedImageBase>(t1 => t1.PredeterminedColor), typeof(Color?), typeof(ThemedImageBase), new PropertyMetadata(null, OnUpdateImage));

        /// <summary>
        /// The is inverted property
        /// </summary>
        public static readonly DependencyProperty IsInvertedProperty = DependencyProperty.Register(ExpressionExtensions.GetPropertyNameFromTypedExpression<ThemedImageBase>(t1 => t1.IsInverted), typeof(bool), typeof(ThemedImageBase), new PropertyMetadata(false, OnIsInvertedChanged));

        /// <summary>
        /// Gets or sets the icon resource identifier.
        /// </summary>
        /// <value>
        /// The icon resource identifier.
        /// </value>
        public string IconResourceId
        {
            get { return (string)this.GetValue(IconResourceIdProperty); }
            set { this.SetValue(IconResourceIdProperty, value); }
        }

        /// <summary>
        /// Gets or sets the state.
        /// </summary>
        /// <value>
        /// The state.
        /// </value>
        public ThemedIconState CurrentState
        {
            get { return (ThemedIconState)this.GetValue(CurrentStateProperty); }
            set { this.SetValue(CurrentStateProperty, value); }
        }

        /// <summary>
        /// Gets or sets the color image should be colored at.
        /// </summary>
        /// <value>
        /// The new background.
        /// </value>
        public Color? PredeterminedColor
        {
            get { return (Color?)this.GetValue(PredeterminedColorProperty); }
            set { this.SetValue(PredeterminedColorProperty, value); }
        }

        /// <summary>
        /// Gets or sets the correct color for the state, if image is inverted.
        /// </summary>
        /// <value>
        ///   <c>true</c> if [use inverted colors]; otherwise, <c>false</c>.
        /// </value>
        public bool IsInverted
        {
            get { return (bool)this.GetValue(IsInvertedProperty); }
            set { this.SetValue(IsInvertedProperty, value); }
        }
        #endregion

        #region Methods
        /// <summary>Called when [icon resource identifier changed].</summary>
        /// <param name="o">The o.</param>
        /// <param name="e">The <see cref="DependencyPropertyChangedEventArgs"/> instance containing the event data.</param>
        private static void OnIconResourceIdChanged(DependencyObject o, DependencyPropertyChangedEventArgs e)
        {
            // Any change to IconResourceId, CurrentState, IsInverted or PredeterminedColor re-runs
            // RefreshImage.
            if (o is not ThemedImageBase image)
            {
                return;
            }
            image.RefreshImage();
        }

        /// <summary>Called when [current state changed].</summary>
        /// <param name="o">The o.</param>
        /// <param name="e">The <see cref="DependencyPropertyChangedEventArgs"/> instance containing the event data.</param>
        private static void OnCurrentStateChanged(DependencyObject o, DependencyPropertyChangedEventArgs e)
        {
            if (o is not ThemedImageBase image)
            {
                return;
            }
            image.RefreshImage();
        }

        /// <summary>Called when [is inverted changed].</summary>
        /// <param name="o">The o.</param>
        /// <param name="e">The <see cref="DependencyPropertyChangedEventArgs"/> instance containing the event data.</param>
        private static void OnIsInvertedChanged(DependencyObject o, DependencyPropertyChangedEventArgs e)
        {
            if (o is not ThemedImageBase image)
            {
                return;
            }
            image.RefreshImage();
        }

        /// <summary>Called when [color changed].</summary>
        /// <param name="o">The o.</param>
        /// <param name="e">The <see cref="DependencyPropertyChangedEventArgs"/> instance containing the event data.</param>
        private static void OnUpdateImage(DependencyObject o, DependencyPropertyChangedEventArgs e)
        {
            if (o is not ThemedImageBase image)
            {
                return;
            }
            image.RefreshImage();
        }

        /// <summary>Updates the image image source.</summary>
        protected void RefreshImage()
        {
            // A null IconResourceId leaves the current Source unchanged.
            if (this.IconResourceId is not string)
            {
                return;
            }

            // Only the inverted bit is forced to match IsInverted, and all other bits of
            // CurrentState pass through. A state S becomes S | Mask_Inverted when IsInverted is
            // true and S & ~Mask_Inverted when it is false, so an inverted bit already present in
            // CurrentState never decides the result.
            var useState = (ThemedIconState)(this.IsInverted ? (uint)this.CurrentState | (uint)ThemedIconState.Mask_Inverted : (uint)this.CurrentState & ~(uint)ThemedIconState.Mask_Inverted);
            this.Source = GetImage(this.IconResourceId, useState);
        }


        /// <summary>
        /// Gets the image.
        /// </summary>
        /// <param name="resourceId">The resource identifier.</param>
        /// <param name="state">The state.</param>
        /// <returns>BitmapSource.</returns>
        protected abstract BitmapSource GetImage(string resourceId, ThemedIconState state);
        #endregion
    }
}
