/*
 * Supplies a themed image whose bitmaps come from one lozenge icon provider that every instance
 * shares.
 */
using System.Windows.Media.Imaging;
using Converters;
using Velbebex.Common.Types.Drawing;
using Velbebex.MVVM.IoC;
using Velbebex.Services.Themes;

namespace GarraRio.Wpf.Controls.Images
{
    internal sealed class LozengeImage : ThemedImageBase
    {
        /// <summary>
        /// Hands the base class add and remove delegates for the cache's CacheChanged event, so the
        /// base decides when to subscribe and unsubscribe.
        /// </summary>
        public LozengeImage()
            : base(handler => ImageCache.CacheChanged += handler, handler => ImageCache.CacheChanged -= handler)
        {
        }

        protected override BitmapSource GetImage(string imageName, ThemedIconState state)
        {
            // Passes a null colour, so the provider applies no tint.
            return ImageCache.GetImage(imageName, state, default(Color?));
        }

        #region Cache
        /// <summary>
        /// Resolved once, when the type is initialised, from the container entry keyed "320px".
        /// </summary>
        protected static readonly LozengeIconProvider ImageCache = VelbebexIoC.Default.Resolve<LozengeIconProvider>("320px");
        #endregion
    }
}
