using System;
using System.Collections.Generic;
using System.Globalization;
using System.Windows;
using System.Windows.Media.Imaging;

using Velbebex.Common.Types.Drawing;
using Velbebex.Common.Types.Drawing.Interfaces;

namespace Velbebex.Services.Themes
{
    /// <summary>
    ///     The states in which a themed icon is drawn: the low bits say how it is shown (normal, hover,
    ///     pressed, disabled …), <see cref="Mask_Inverted" /> draws it for a dark background.
    /// </summary>
    [Flags]
    public enum ThemedIconState : uint
    {
        Normal = 0,
        Hover = 1,
        Pressed = 2,
        Disabled = 3,
        Checked = 4,
        Unchecked = 5,
        Highlighted = 6,
        Neutral = 7,
        Grey = 8,
        GreyHighlighted = 9,
        Red = 10,
        Amber = 11,
        Green = 12,
        Mask_Inverted = 0x100
    }

    /// <summary>The names of the images that the application draws.</summary>
    public static class ImageSources
    {
        public const string InvalidImageResourceId = "";
    }

    /// <summary>
    ///     The pixels of an icon: the application ships no icon art, so each icon is a blank (transparent)
    ///     placeholder of the icon size.
    /// </summary>
    public sealed class PlaceholderIcon : IImage
    {
        public const int Size = 24;

        public int Width => Size;

        public int Height => Size;

        public byte[] GetPixelData() => new byte[Size * Size * 4];

        public void Dispose()
        {
        }
    }

    /// <summary>One named icon in all its states, converted once per state and colour.</summary>
    public abstract class ThemedIconBase<TImage>
    {
        private readonly Dictionary<(ThemedIconState, Color?), TImage> images = new Dictionary<(ThemedIconState, Color?), TImage>();

        protected ThemedIconBase(string name)
        {
            Name = name;
        }

        public string Name { get; }

        public TImage GetImage(ThemedIconState state, Color? colour)
        {
            lock (images)
            {
                if (!images.TryGetValue((state, colour), out var image))
                {
                    using var pixels = new PlaceholderIcon();
                    images[(state, colour)] = image = ConvertImage(pixels);
                }

                return image;
            }
        }

        /// <summary>Forgets the converted images (the theme changed).</summary>
        public void Clear()
        {
            lock (images)
                images.Clear();
        }

        protected abstract TImage ConvertImage(IImage image);
    }

    public abstract class ThemedIcon<TImage> : ThemedIconBase<TImage>
    {
        protected ThemedIcon(string name)
            : base(name)
        {
        }
    }

    public abstract class LozengeIcon<TImage> : ThemedIconBase<TImage>
    {
        protected LozengeIcon(string name)
            : base(name)
        {
        }
    }

    public abstract class OptionsPanelTabIcon<TImage> : ThemedIconBase<TImage>
    {
        protected OptionsPanelTabIcon(string name)
            : base(name)
        {
        }
    }

    /// <summary>Hands out the themed icons by name; tells <see cref="CacheChanged" /> when the theme changes.</summary>
    public abstract class ThemedIconProvider<TIcon, TImage> where TIcon : ThemedIconBase<TImage>
    {
        private readonly Dictionary<string, TIcon> icons = new Dictionary<string, TIcon>();

        protected ThemedIconProvider()
        {
            Theme.Instance.ThemeChanged += OnThemeChanged;
        }

        public event Action CacheChanged;

        public TImage GetImage(string name, ThemedIconState state, Color? colour)
        {
            if (name == null)
                return default;

            TIcon icon;
            lock (icons)
                if (!icons.TryGetValue(name, out icon))
                    icons[name] = icon = CreateThemedIcon(name);

            return icon.GetImage(state, colour);
        }

        protected abstract TIcon CreateThemedIcon(string name);

        private void OnThemeChanged()
        {
            lock (icons)
                foreach (var icon in icons.Values)
                    icon.Clear();
            CacheChanged?.Invoke();
        }
    }

    /// <summary>The named colours of the themes.</summary>
    public enum ThemeArgs
    {
        Theme0,
        Theme1,
        Theme2,
        Theme3,
        Theme4,
        Theme5,
        Theme6,
        Theme7,
        Theme8,
        Theme9,
        foreground_primary_default,
        foreground_success_default,
        foreground_warning_default,
        foreground_error_default
    }

    /// <summary>The current theme: the resource path of each named colour, and its colour.</summary>
    public sealed class Theme
    {
        private static readonly Dictionary<string, string> LightColours = new Dictionary<string, string>
        {
            { nameof(ThemeArgs.Theme0), "#FF00A19A" },
            { nameof(ThemeArgs.Theme1), "#FF1F77B4" },
            { nameof(ThemeArgs.Theme2), "#FFD62728" },
            { nameof(ThemeArgs.Theme3), "#FF2CA02C" },
            { nameof(ThemeArgs.Theme4), "#FFFF7F0E" },
            { nameof(ThemeArgs.Theme5), "#FF9467BD" },
            { nameof(ThemeArgs.Theme6), "#FF8C564B" },
            { nameof(ThemeArgs.Theme7), "#FFE377C2" },
            { nameof(ThemeArgs.Theme8), "#FF7F7F7F" },
            { nameof(ThemeArgs.Theme9), "#FFE0301E" },
            { nameof(ThemeArgs.foreground_primary_default), "#FF202020" },
            { nameof(ThemeArgs.foreground_success_default), "#FF2E8B57" },
            { nameof(ThemeArgs.foreground_warning_default), "#FFE39B00" },
            { nameof(ThemeArgs.foreground_error_default), "#FFD0021B" }
        };

        private ThemeSetting setting = ThemeSetting.Light;

        public static Theme Instance { get; } = new Theme();

        public event Action ThemeChanged;

        public ThemeSetting Setting
        {
            get => setting;
            set
            {
                if (setting == value)
                    return;
                setting = value;
                ThemeChanged?.Invoke();
            }
        }

        /// <summary>The resource key of the colour <paramref name="name" /> in the current theme.</summary>
        public string GetFullResourcePath(string name) => $"Theme.{setting}.{name}";

        /// <summary>The colour (as "#AARRGGBB") of a resource path, when the theme defines it.</summary>
        internal static string DefaultColour(string resourcePath)
        {
            var name = resourcePath?.Substring(resourcePath.LastIndexOf('.') + 1);
            return name != null && LightColours.TryGetValue(name, out var colour) ? colour : null;
        }
    }

    public static class ThemeArgsExtensions
    {
        public static Color ToResourcedHTMLColour(this ThemeArgs themeArgs)
        {
            var bytes = ResourceColorStringConverter.ToByteArray(ThemeHelpers.ResolveResource(Theme.Instance.GetFullResourcePath(themeArgs.ToString())) as string);
            return bytes.Length < 4 ? Color.FromArgb(255, bytes[0], bytes[1], bytes[2]) : Color.FromArgb(bytes[0], bytes[1], bytes[2], bytes[3]);
        }
    }

    public static class ThemeHelpers
    {
        /// <summary>The application resource of <paramref name="resourcePath" />, else the theme's own colour of it.</summary>
        public static object ResolveResource(string resourcePath)
        {
            var resource = Application.Current?.TryFindResource(resourcePath);
            return resource ?? Theme.DefaultColour(resourcePath);
        }
    }

    /// <summary>Reads colours written as "#RRGGBB" or "#AARRGGBB".</summary>
    public static class ResourceColorStringConverter
    {
        /// <summary>The bytes of the colour: R, G, B, or A, R, G, B; black when the text is no colour.</summary>
        public static byte[] ToByteArray(string colour)
        {
            var hex = (colour ?? string.Empty).Trim().TrimStart('#');
            if ((hex.Length != 6 && hex.Length != 8) || !uint.TryParse(hex, NumberStyles.HexNumber, CultureInfo.InvariantCulture, out _))
                return new byte[] { 0, 0, 0 };

            var bytes = new byte[hex.Length / 2];
            for (var i = 0; i < bytes.Length; i++)
                bytes[i] = byte.Parse(hex.Substring(i * 2, 2), NumberStyles.HexNumber, CultureInfo.InvariantCulture);
            return bytes;
        }
    }
}

namespace Converters
{
    using Velbebex.Services.Themes;

    /// <summary>The themed icons of the up/down buttons.</summary>
    internal sealed class ThemedImageCache : ThemedIconProvider<ThemedIcon<BitmapSource>, BitmapSource>
    {
        protected override ThemedIcon<BitmapSource> CreateThemedIcon(string name) => new ThemedIconImage(name);
    }

    /// <summary>The themed icons of the popup windows' title bars.</summary>
    internal sealed class SetupWizardState : ThemedIconProvider<ThemedIcon<BitmapSource>, BitmapSource>
    {
        protected override ThemedIcon<BitmapSource> CreateThemedIcon(string name) => new ThemedIconImage(name);
    }
}

namespace Velbebex.Common.Types.Drawing.Interfaces
{
    /// <summary>Makes the images of named resources (logos, icons) for drawing outside the views (printing).</summary>
    public interface IImageFactory
    {
        IImage FromResourceId(string resourceId);
    }
}

namespace Velbebex.Services.Themes
{
    using Velbebex.Common.Types.Drawing.Interfaces;

    /// <summary>
    ///     The application ships no image art: each resource image is a blank placeholder of the icon size.
    /// </summary>
    public sealed class ImageFactory : IImageFactory
    {
        public IImage FromResourceId(string resourceId) => new PlaceholderIcon();
    }
}
