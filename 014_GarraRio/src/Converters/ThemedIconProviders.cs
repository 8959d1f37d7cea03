/*
 * Binds three kinds of theme icon to WPF bitmaps: each image class closes a generic icon base over
 * BitmapSource and converts pixels through ImageConversion.ToBitmapSource, and each provider's
 * CreateThemedIcon factory returns the matching image class typed as its base.
 */
using System.Windows.Media.Imaging;
using Velbebex.Common.Types.Drawing.Interfaces;
using Velbebex.Services.Themes;

namespace Converters
{
    //------------------------------------------------------------------------------------------

    internal sealed class LozengeIconImage : LozengeIcon<BitmapSource>
    {
        /// <summary>
        /// The name is handed to the base unchanged.
        /// </summary>
        public LozengeIconImage(string name) : base(name)
        {
        }

        /// <summary>
        /// Each IImage passed in is copied into a new Bgra32 bitmap; no caching happens here.
        /// </summary>
        protected override BitmapSource ConvertImage(IImage image)
        {
            return ImageConversion.ToBitmapSource(image);
        }
    }

    //------------------------------------------------------------------------------------------

    internal sealed class LozengeIconProvider : ThemedIconProvider<LozengeIcon<BitmapSource>, BitmapSource>
    {
        /// <summary>
        /// Returns the concrete subclass typed as the provider's first type argument, a new
        /// instance on each call.
        /// </summary>
        protected override LozengeIcon<BitmapSource> CreateThemedIcon(string name)
        {
            return new LozengeIconImage(name);
        }
    }

    //------------------------------------------------------------------------------------------

    internal sealed class OptionsPanelTabIconImage : OptionsPanelTabIcon<BitmapSource>
    {
        public OptionsPanelTabIconImage(string name) : base(name)
        {
        }

        /// <summary>
        /// The same conversion as the lozenge icon, applied to option panel tab images.
        /// </summary>
        protected override BitmapSource ConvertImage(IImage image)
        {
            return ImageConversion.ToBitmapSource(image);
        }
    }

    //------------------------------------------------------------------------------------------

    internal sealed class OptionsPanelTabIconProvider : ThemedIconProvider<OptionsPanelTabIcon<BitmapSource>, BitmapSource>
    {
        /// <summary>
        /// Creates a new tab icon per call for the given name.
        /// </summary>
        protected override OptionsPanelTabIcon<BitmapSource> CreateThemedIcon(string name)
        {
            return new OptionsPanelTabIconImage(name);
        }
    }

    //------------------------------------------------------------------------------------------

    internal sealed class ThemedIconImage : ThemedIcon<BitmapSource>
    {
        public ThemedIconImage(string name) : base(name)
        {
        }

        /// <summary>
        /// The same conversion, for the general themed icon.
        /// </summary>
        protected override BitmapSource ConvertImage(IImage image)
        {
            return ImageConversion.ToBitmapSource(image);
        }
    }

    //------------------------------------------------------------------------------------------

    internal sealed class ThemedIconImageProvider : ThemedIconProvider<ThemedIcon<BitmapSource>, BitmapSource>
    {
        /// <summary>
        /// A new ThemedIconImage per call, typed as ThemedIcon&lt;BitmapSource&gt;.
        /// </summary>
        protected override ThemedIcon<BitmapSource> CreateThemedIcon(string name)
        {
            return new ThemedIconImage(name);
        }
    }
}
