/*
 * Holds fixed layout sizes that the views share by name: font sizes, up/down group sizes and the
 * sizes of image-and-label and lightbox buttons. Being const, most values are compiled into each
 * caller, so a change here needs those callers rebuilt.
 */
namespace Velbebex.Services.Definitions
{
    /// <summary>The font sizes of the application, in device-independent pixels.</summary>
    public static class Fonts
    {
        public const double ExtraSmall = 10;
        public const double Small = 12;
        public const double Medium = 14;
        public const double Large = 18;
        public const double Calculator = 20;
        public const double MeasurementsLarge = 28;
        /// <summary>
        /// Equals Medium and is half of MeasurementsLarge (28 / 2 = 14).
        /// </summary>
        public const double MeasurementsLargeMinSize = 14;
        public const double AutoCompleteListBox = 13;
    }

    /// <summary>The sizes of the up/down button groups.</summary>
    public static class UpDownGroupDimensions
    {
        public const int NormalHeight = 34;
        public const int SmallHeight = 24;
        public const int NormalWidth = 57;
        /// <summary>
        /// Twelve less than NormalWidth (57 − 45 = 12).
        /// </summary>
        public const int NormalInternalWidth = 45;
        public const int SmallImageHeightAndWidth = 14;
        public const int SmallLabelHeight = 12;
    }
}

namespace Velbebex.Services.Definitions.Buttons
{
    /// <summary>The sizes of buttons with an image and a label.</summary>
    public static class ImageAndIconButtons
    {
        public const double ImageWidth = 48;
        public const double ImageHeight = 48;
        public const double LabelWidth = 70;
        public const double LabelHeight = 26;
        public const double GapBetweenElementsInButton = 4;
        public const double Space2Pt = 2;
        public const double ZoomButtonImageSize = 24;
        /// <summary>
        /// static readonly rather than const, because Thickness is a struct and C# allows const
        /// only for primitive types, enums and strings.
        /// </summary>
        public static readonly System.Windows.Thickness ButtonImageMarginNone = new System.Windows.Thickness(0);
    }

    /// <summary>The sizes of the lightbox dialogs' buttons.</summary>
    public static class ButtonDimensions
    {
        /// <summary>
        /// A small lightbox button is three times as wide as it is high (30 × 3 = 90).
        /// </summary>
        public const int SmallLightBoxButtonHeight = 30;
        public const int SmallLightBoxButtonWidth = 90;
        public const int LightBoxButtonHeight = 40;
    }
}
