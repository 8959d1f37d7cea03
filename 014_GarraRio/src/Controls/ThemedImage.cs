namespace GarraRio.Wpf.Controls
{
    using Converters;

    using Velbebex.MVVM.IoC;
    using Velbebex.Services.Themes;
    
    /// <summary>
    /// A theme aware image, based on the setting of a static image via <see cref="ThemedImageBase.IconResourceId">IconResourceId</see>.
    /// </summary>
    /// <remarks>
    /// The source of the image is set according to dynamic themes, but works best if an <see cref="ImageSources">image source</see>
    /// has been entered in the IoC container for the corresponding resource name and key.
    /// </remarks>
    /// <seealso cref="ImageSources">ImageSources</seealso>
    internal sealed class ThemedImage : ThemedImageBase
    {
        /// <summary>
        /// Resolved once, when the type is first used, and shared by every ThemedImage instance.
        /// The base constructor uses the two lambdas to attach to and detach from its CacheChanged
        /// event.
        /// </summary>
        static protected readonly ThemedIconImageProvider ImageService = VelbebexIoC.Default.Resolve<ThemedIconImageProvider>("T:Velbebex.Services.Themes.ImageSources,Daldefen.Wpf");

        #region Creation / destruction
        /// <summary>Initializes a new instance of the <see cref="ThemedImage"/> class.</summary>
        public ThemedImage()
            : base(handler => ImageService.CacheChanged += handler, handler => ImageService.CacheChanged -= handler)
        {
        }
        #endregion

        #region Methods
        /// <summary>Gets the image.</summary>
        /// <param name="resourceId">The resource identifier.</param>
        /// <param name="state">The state.</param>
        /// <returns>BitmapSource.</returns>
        protected override System.Windows.Media.Imaging.BitmapSource GetImage(string resourceId, ThemedIconState state)
        {
            // Passing PredeterminedColor makes the returned bitmap depend on this instance's color
            // as well as the resource id and state.
            return ImageService.GetImage(resourceId, state, this.PredeterminedColor);
        }

        #endregion Methods
    }
}
