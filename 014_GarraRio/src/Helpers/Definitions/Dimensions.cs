/*
 * Publishes a fixed set of layout measurements (corner radii, widths, heights, spacings and
 * minimum sizes) as dependency properties on one DependencyObject type, so an instance can serve
 * as a binding source. The static constructor registers every property once per AppDomain, takes
 * each default from CornerRadii or ValueTable, and stores each registration in static fields: an
 * internal key plus a public identifier for most, a public identifier alone for two. The instance
 * getters read back through GetValue, so an instance reports the registered defaults unless code
 * holding a key or identifier sets a value on it. No CLR wrapper here has a setter.
 */
using Converters;
using Velbebex.Common.Types.Drawing;
using Velbebex.MVVM.Extensions;
using System.Linq.Expressions;
using System.Windows;

namespace GarraRio.Wpf.Helpers.Definitions
{
    /// <summary>
    /// Deriving from DependencyObject is what lets the registrations below hold per-instance values
    /// through GetValue. It also ties each instance to the thread that created it, so reading any
    /// wrapper from another thread makes WPF throw InvalidOperationException.
    /// </summary>
    internal sealed class Dimensions : DependencyObject
    {
        /// <summary>
        /// Each read-only property uses two static fields. The internal key is the handle that can
        /// write the value through SetValue(key, value). The public identifier, taken from that
        /// key, serves bindings, GetValue and change lookups but cannot write. Keeping the key
        /// internal keeps write access out of the public surface.
        /// </summary>
        internal static readonly DependencyPropertyKey CornerRadiusCircleKey;
        /// <summary>
        /// Like every identifier here, this field is filled in the static constructor from its key.
        /// C# runs that constructor before any static field of the type is read, so callers never
        /// see it unset.
        /// </summary>
        public static DependencyProperty CornerRadiusCircleProperty;

        internal static readonly DependencyPropertyKey CornerRadiusLargeKey;
        public static DependencyProperty CornerRadiusLargeProperty;

        internal static readonly DependencyPropertyKey CornerRadiusNormalKey;
        public static readonly DependencyProperty CornerRadiusNormalProperty;

        internal static readonly DependencyPropertyKey CornerRadiusSmallKey;
        public static readonly DependencyProperty CornerRadiusSmallProperty;

        internal static readonly DependencyPropertyKey CornerRadiusNoneKey;
        public static readonly DependencyProperty CornerRadiusNoneProperty;

        internal static readonly DependencyPropertyKey ControlHeightKey;
        public static readonly DependencyProperty ControlHeightProperty;

        internal static readonly DependencyPropertyKey SplitterThicknessKey;
        public static readonly DependencyProperty SplitterThicknessProperty;

        internal static readonly DependencyPropertyKey EntryFieldWidthKey;
        public static readonly DependencyProperty EntryFieldWidthProperty;

        internal static readonly DependencyPropertyKey SaveLightboxSaveAndUploadPanelWidthKey;
        public static readonly DependencyProperty SaveLightboxSaveAndUploadPanelWidthProperty;

        internal static readonly DependencyPropertyKey SaveScreenMultiStateButtonWidthKey;
        public static readonly DependencyProperty SaveScreenMultiStateButtonWidthProperty;

        internal static readonly DependencyPropertyKey MinViewportSizeKey;
        public static readonly DependencyProperty MinViewportSizeProperty;

        internal static readonly DependencyPropertyKey VehicleDetailsControlWidthKey;
        public static readonly DependencyProperty VehicleDetailsControlWidthProperty;

        internal static readonly DependencyPropertyKey VehicleDetailsLabelColumnWidthKey;
        public static readonly DependencyProperty VehicleDetailsLabelColumnWidthProperty;

        internal static readonly DependencyPropertyKey VehicleDetailsNotesHeightKey;
        public static readonly DependencyProperty VehicleDetailsNotesHeightProperty;

        internal static readonly DependencyPropertyKey ChannelLabelsNameLabelWidthKey;
        public static readonly DependencyProperty ChannelLabelsNameLabelWidthProperty;

        internal static readonly DependencyPropertyKey ChannelLabelsChannelPresetBoxWidthKey;
        public static readonly DependencyProperty ChannelLabelsChannelPresetBoxWidthProperty;

        internal static readonly DependencyPropertyKey AutoCompleteListBoxWidthKey;
        public static readonly DependencyProperty AutoCompleteListBoxWidthProperty;

        internal static readonly DependencyPropertyKey AutoCompleteListBoxPopUpWidthKey;
        public static readonly DependencyProperty AutoCompleteListBoxPopUpWidthProperty;

        internal static readonly DependencyPropertyKey AutoCompleteListBoxPopUpHeightKey;
        public static readonly DependencyProperty AutoCompleteListBoxPopUpHeightProperty;

        internal static readonly DependencyPropertyKey AutoCompleteListBoxTopButtonWidthKey;
        public static readonly DependencyProperty AutoCompleteListBoxTopButtonWidthProperty;

        internal static readonly DependencyPropertyKey AutoCompleteListBoxTopButtonHeightKey;
        public static readonly DependencyProperty AutoCompleteListBoxTopButtonHeightProperty;

        internal static readonly DependencyPropertyKey AutoCompleteListBoxItemWidthKey;
        public static readonly DependencyProperty AutoCompleteListBoxItemWidthProperty;

        internal static readonly DependencyPropertyKey AutoCompleteListBoxChannelLabelsPopupWidthKey;
        public static readonly DependencyProperty AutoCompleteListBoxChannelLabelsPopupWidthProperty;

        internal static readonly DependencyPropertyKey OptionsPanelWidthKey;
        public static readonly DependencyProperty OptionsPanelWidthProperty;

        internal static readonly DependencyPropertyKey AvailablePanelWidthNoScrollKey;
        public static readonly DependencyProperty AvailablePanelWidthNoScrollProperty;

        internal static readonly DependencyPropertyKey LabelHeightKey;
        public static readonly DependencyProperty LabelHeightProperty;

        internal static readonly DependencyPropertyKey ChannelLabelsMaxHeightKey;
        public static readonly DependencyProperty ChannelLabelsMaxHeightProperty;

        internal static readonly DependencyPropertyKey SerialDecodingTableRowHeightKey;
        public static readonly DependencyProperty SerialDecodingTableRowHeightProperty;

        internal static readonly DependencyPropertyKey BorderWidthKey;
        public static readonly DependencyProperty BorderWidthProperty;

        internal static readonly DependencyPropertyKey OneButtonWidthKey;
        public static readonly DependencyProperty OneButtonWidthProperty;

        internal static readonly DependencyPropertyKey TwoButtonWidthKey;
        public static readonly DependencyProperty TwoButtonWidthProperty;

        internal static readonly DependencyPropertyKey ThreeButtonWidthKey;
        public static readonly DependencyProperty ThreeButtonWidthProperty;

        internal static readonly DependencyPropertyKey TwoOrThreeHorizontalSpacingKey;
        public static readonly DependencyProperty TwoOrThreeHorizontalSpacingProperty;

        internal static readonly DependencyPropertyKey PropertiesSheetItemWidthKey;
        public static readonly DependencyProperty PropertiesSheetItemWidthProperty;

        internal static readonly DependencyPropertyKey MinimumTextAnnotationSizeKey;
        public static readonly DependencyProperty MinimumTextAnnotationSizeProperty;

        /// <summary>
        /// No key is declared for this property because it is registered with plain Register. That
        /// makes this public identifier enough, by itself, to call SetValue on an instance.
        /// </summary>
        public static readonly DependencyProperty ControlLabelVerticalDistanceProperty;

        /// <summary>
        /// Same arrangement as ControlLabelVerticalDistance: a writable registration without a key,
        /// reachable through this identifier alone.
        /// </summary>
        public static readonly DependencyProperty InfoButtonLeftPaddingProperty;

        /// <summary>
        /// Both probe-range properties use the read-only key pattern again and are registered last,
        /// after the two writable properties.
        /// </summary>
        internal static readonly DependencyPropertyKey ProbeRangesListWidthKey;
        public static readonly DependencyProperty ProbeRangesListWidthProperty;

        internal static readonly DependencyPropertyKey ProbeRangesViewWidthKey; 
        public static readonly DependencyProperty ProbeRangesViewWidthProperty;

        /// <summary>
        /// Runs once, before the first static member access or instance creation, and performs
        /// every registration in sequence. WPF rejects a second registration of the same name for
        /// the same owner type with ArgumentException. It also checks that each default matches the
        /// declared value type. Any such failure, or an exception from a default lookup, surfaces
        /// as TypeInitializationException and leaves Dimensions unusable for the rest of the
        /// AppDomain.
        /// </summary>
        static Dimensions()
        {
            // This is the pattern repeated below. The name argument is derived from a lambda
            // pointing at the matching CLR wrapper, typeof(int) is the value type and Dimensions
            // is the owner. The PropertyMetadata argument supplies the default that every instance
            // reports until a value is set. The boxed default must be exactly an int; a long or
            // double would be rejected at registration even though it converts to int.
            CornerRadiusCircleKey = DependencyProperty.RegisterReadOnly(ExpressionExtensions.GetPropertyNameFromTypedExpression<Dimensions>(d => d.CornerRadiusCircle), typeof(int), typeof(Dimensions), new PropertyMetadata(CornerRadii.CornerRadiusCircle));
            // The identifier has to be read from the key after RegisterReadOnly has assigned it.
            // Swapping these two lines would dereference a null key and throw
            // NullReferenceException inside the static constructor.
            CornerRadiusCircleProperty = CornerRadiusCircleKey.DependencyProperty;

            // The five corner-radius defaults come from CornerRadii members, not from ValueTable.
            // Changing any of them means changing CornerRadii.
            CornerRadiusLargeKey = DependencyProperty.RegisterReadOnly(ExpressionExtensions.GetPropertyNameFromTypedExpression<Dimensions>(d => d.CornerRadiusLarge), typeof(int), typeof(Dimensions), new PropertyMetadata(CornerRadii.CornerRadiusLarge));
            CornerRadiusLargeProperty = CornerRadiusLargeKey.DependencyProperty;

            CornerRadiusNormalKey = DependencyProperty.RegisterReadOnly(ExpressionExtensions.GetPropertyNameFromTypedExpression<Dimensions>(d => d.CornerRadiusNormal), typeof(int), typeof(Dimensions), new PropertyMetadata(CornerRadii.CornerRadiusNormal));
            CornerRadiusNormalProperty = CornerRadiusNormalKey.DependencyProperty;

            CornerRadiusSmallKey = DependencyProperty.RegisterReadOnly(ExpressionExtensions.GetPropertyNameFromTypedExpression<Dimensions>(d => d.CornerRadiusSmall), typeof(int), typeof(Dimensions), new PropertyMetadata(CornerRadii.CornerRadiusSmall));
            CornerRadiusSmallProperty = CornerRadiusSmallKey.DependencyProperty;

            CornerRadiusNoneKey = DependencyProperty.RegisterReadOnly(ExpressionExtensions.GetPropertyNameFromTypedExpression<Dimensions>(d => d.CornerRadiusNone), typeof(int), typeof(Dimensions), new PropertyMetadata(CornerRadii.CornerRadiusNone));
            CornerRadiusNoneProperty = CornerRadiusNoneKey.DependencyProperty;

            // From here on, defaults come from ValueTable lookups by argument. ControlHeight and
            // both AutoCompleteListBoxTopButton sizes pass the same argument, 50. Whenever
            // ValueTable answers an argument consistently, these three start out equal.
            ControlHeightKey = DependencyProperty.RegisterReadOnly(ExpressionExtensions.GetPropertyNameFromTypedExpression<Dimensions>(d => d.ControlHeight), typeof(int), typeof(Dimensions), new PropertyMetadata(ValueTable.GetInt(50)));
            ControlHeightProperty = ControlHeightKey.DependencyProperty;

            // SplitterThickness and TwoOrThreeHorizontalSpacing share the lookup argument 20, so
            // their defaults move together if that entry changes.
            SplitterThicknessKey = DependencyProperty.RegisterReadOnly(ExpressionExtensions.GetPropertyNameFromTypedExpression<Dimensions>(d => d.SplitterThickness), typeof(int), typeof(Dimensions), new PropertyMetadata(ValueTable.GetInt(20)));
            SplitterThicknessProperty = SplitterThicknessKey.DependencyProperty;

            // EntryFieldWidth and AutoCompleteListBoxChannelLabelsPopupWidth share the lookup
            // argument 54. Editing that entry changes both.
            EntryFieldWidthKey = DependencyProperty.RegisterReadOnly(ExpressionExtensions.GetPropertyNameFromTypedExpression<Dimensions>(d => d.EntryFieldWidth), typeof(int), typeof(Dimensions), new PropertyMetadata(ValueTable.GetInt(54)));
            EntryFieldWidthProperty = EntryFieldWidthKey.DependencyProperty;

            SaveLightboxSaveAndUploadPanelWidthKey = DependencyProperty.RegisterReadOnly(ExpressionExtensions.GetPropertyNameFromTypedExpression<Dimensions>(d => d.SaveLightboxSaveAndUploadPanelWidth), typeof(int), typeof(Dimensions), new PropertyMetadata(ValueTable.GetInt(55)));
            SaveLightboxSaveAndUploadPanelWidthProperty = SaveLightboxSaveAndUploadPanelWidthKey.DependencyProperty;

            // Like the other int properties, this registration fails at type initialization if
            // ValueTable.GetInt ever returned a value that is not a boxed int.
            SaveScreenMultiStateButtonWidthKey = DependencyProperty.RegisterReadOnly(ExpressionExtensions.GetPropertyNameFromTypedExpression<Dimensions>(d => d.SaveScreenMultiStateButtonWidth), typeof(int), typeof(Dimensions), new PropertyMetadata(ValueTable.GetInt(10)));
            SaveScreenMultiStateButtonWidthProperty = SaveScreenMultiStateButtonWidthKey.DependencyProperty;

            // MinViewportSize is typed as the WPF Size struct, written fully qualified, and is
            // built from two GetDouble lookups for width and height. The Size constructor throws
            // ArgumentException for a negative width or height, which would abort the whole static
            // constructor.
            MinViewportSizeKey = DependencyProperty.RegisterReadOnly(ExpressionExtensions.GetPropertyNameFromTypedExpression<Dimensions>(d => d.MinViewportSize), typeof(System.Windows.Size), typeof(Dimensions), new PropertyMetadata(new System.Windows.Size(ValueTable.GetDouble(28), ValueTable.GetDouble(33))));
            MinViewportSizeProperty = MinViewportSizeKey.DependencyProperty;

            // VehicleDetailsControlWidth and AutoCompleteListBoxWidth both look up argument 56, so
            // they begin equal.
            VehicleDetailsControlWidthKey = DependencyProperty.RegisterReadOnly(ExpressionExtensions.GetPropertyNameFromTypedExpression<Dimensions>(d => d.VehicleDetailsControlWidth), typeof(int), typeof(Dimensions), new PropertyMetadata(ValueTable.GetInt(56)));
            VehicleDetailsControlWidthProperty = VehicleDetailsControlWidthKey.DependencyProperty;

            VehicleDetailsLabelColumnWidthKey = DependencyProperty.RegisterReadOnly(ExpressionExtensions.GetPropertyNameFromTypedExpression<Dimensions>(d => d.VehicleDetailsLabelColumnWidth), typeof(int), typeof(Dimensions), new PropertyMetadata(ValueTable.GetInt(57)));
            VehicleDetailsLabelColumnWidthProperty = VehicleDetailsLabelColumnWidthKey.DependencyProperty;

            VehicleDetailsNotesHeightKey = DependencyProperty.RegisterReadOnly(ExpressionExtensions.GetPropertyNameFromTypedExpression<Dimensions>(d => d.VehicleDetailsNotesHeight), typeof(int), typeof(Dimensions), new PropertyMetadata(ValueTable.GetInt(46)));
            VehicleDetailsNotesHeightProperty = VehicleDetailsNotesHeightKey.DependencyProperty;

            ChannelLabelsNameLabelWidthKey = DependencyProperty.RegisterReadOnly(ExpressionExtensions.GetPropertyNameFromTypedExpression<Dimensions>(d => d.ChannelLabelsNameLabelWidth), typeof(int), typeof(Dimensions), new PropertyMetadata(ValueTable.GetInt(17)));
            ChannelLabelsNameLabelWidthProperty = ChannelLabelsNameLabelWidthKey.DependencyProperty;

            ChannelLabelsChannelPresetBoxWidthKey = DependencyProperty.RegisterReadOnly(ExpressionExtensions.GetPropertyNameFromTypedExpression<Dimensions>(d => d.ChannelLabelsChannelPresetBoxWidth), typeof(int), typeof(Dimensions), new PropertyMetadata(ValueTable.GetInt(58)));
            ChannelLabelsChannelPresetBoxWidthProperty = ChannelLabelsChannelPresetBoxWidthKey.DependencyProperty;

            // Shares its lookup argument 56 with VehicleDetailsControlWidth, registered above.
            AutoCompleteListBoxWidthKey = DependencyProperty.RegisterReadOnly(ExpressionExtensions.GetPropertyNameFromTypedExpression<Dimensions>(d => d.AutoCompleteListBoxWidth), typeof(int), typeof(Dimensions), new PropertyMetadata(ValueTable.GetInt(56)));
            AutoCompleteListBoxWidthProperty = AutoCompleteListBoxWidthKey.DependencyProperty;

            AutoCompleteListBoxPopUpWidthKey = DependencyProperty.RegisterReadOnly(ExpressionExtensions.GetPropertyNameFromTypedExpression<Dimensions>(d => d.AutoCompleteListBoxPopUpWidth), typeof(int), typeof(Dimensions), new PropertyMetadata(ValueTable.GetInt(59)));
            AutoCompleteListBoxPopUpWidthProperty = AutoCompleteListBoxPopUpWidthKey.DependencyProperty;

            AutoCompleteListBoxPopUpHeightKey = DependencyProperty.RegisterReadOnly(ExpressionExtensions.GetPropertyNameFromTypedExpression<Dimensions>(d => d.AutoCompleteListBoxPopUpHeight), typeof(int), typeof(Dimensions), new PropertyMetadata(ValueTable.GetInt(60)));
            AutoCompleteListBoxPopUpHeightProperty = AutoCompleteListBoxPopUpHeightKey.DependencyProperty;

            // Width and height of the top button pass the same argument as ControlHeight, so all
            // three defaults come from one ValueTable entry.
            AutoCompleteListBoxTopButtonWidthKey = DependencyProperty.RegisterReadOnly(ExpressionExtensions.GetPropertyNameFromTypedExpression<Dimensions>(d => d.AutoCompleteListBoxTopButtonWidth), typeof(int), typeof(Dimensions), new PropertyMetadata(ValueTable.GetInt(50)));
            AutoCompleteListBoxTopButtonWidthProperty = AutoCompleteListBoxTopButtonWidthKey.DependencyProperty;

            AutoCompleteListBoxTopButtonHeightKey = DependencyProperty.RegisterReadOnly(ExpressionExtensions.GetPropertyNameFromTypedExpression<Dimensions>(d => d.AutoCompleteListBoxTopButtonHeight), typeof(int), typeof(Dimensions), new PropertyMetadata(ValueTable.GetInt(50)));
            AutoCompleteListBoxTopButtonHeightProperty = AutoCompleteListBoxTopButtonHeightKey.DependencyProperty;

            AutoCompleteListBoxItemWidthKey = DependencyProperty.RegisterReadOnly(ExpressionExtensions.GetPropertyNameFromTypedExpression<Dimensions>(d => d.AutoCompleteListBoxItemWidth), typeof(int), typeof(Dimensions), new PropertyMetadata(ValueTable.GetInt(61)));
            AutoCompleteListBoxItemWidthProperty = AutoCompleteListBoxItemWidthKey.DependencyProperty;

            AutoCompleteListBoxChannelLabelsPopupWidthKey = DependencyProperty.RegisterReadOnly(ExpressionExtensions.GetPropertyNameFromTypedExpression<Dimensions>(d => d.AutoCompleteListBoxChannelLabelsPopupWidth), typeof(int), typeof(Dimensions), new PropertyMetadata(ValueTable.GetInt(54)));
            AutoCompleteListBoxChannelLabelsPopupWidthProperty = AutoCompleteListBoxChannelLabelsPopupWidthKey.DependencyProperty;

            OptionsPanelWidthKey = DependencyProperty.RegisterReadOnly(ExpressionExtensions.GetPropertyNameFromTypedExpression<Dimensions>(d => d.OptionsPanelWidth), typeof(int), typeof(Dimensions), new PropertyMetadata(ValueTable.GetInt(62)));
            OptionsPanelWidthProperty = OptionsPanelWidthKey.DependencyProperty;

            // This is its own lookup and is not computed from OptionsPanelWidth. Changing one
            // default leaves the other as it was.
            AvailablePanelWidthNoScrollKey = DependencyProperty.RegisterReadOnly(ExpressionExtensions.GetPropertyNameFromTypedExpression<Dimensions>(d => d.AvailablePanelWidthNoScroll), typeof(int), typeof(Dimensions), new PropertyMetadata(ValueTable.GetInt(63)));
            AvailablePanelWidthNoScrollProperty = AvailablePanelWidthNoScrollKey.DependencyProperty;

            // LabelHeight and the writable ControlLabelVerticalDistance share lookup argument 36
            // and so start from the same entry.
            LabelHeightKey = DependencyProperty.RegisterReadOnly(ExpressionExtensions.GetPropertyNameFromTypedExpression<Dimensions>(d => d.LabelHeight), typeof(int), typeof(Dimensions), new PropertyMetadata(ValueTable.GetInt(36)));
            LabelHeightProperty = LabelHeightKey.DependencyProperty;

            ChannelLabelsMaxHeightKey = DependencyProperty.RegisterReadOnly(ExpressionExtensions.GetPropertyNameFromTypedExpression<Dimensions>(d => d.ChannelLabelsMaxHeight), typeof(int), typeof(Dimensions), new PropertyMetadata(ValueTable.GetInt(64)));
            ChannelLabelsMaxHeightProperty = ChannelLabelsMaxHeightKey.DependencyProperty;

            SerialDecodingTableRowHeightKey = DependencyProperty.RegisterReadOnly(ExpressionExtensions.GetPropertyNameFromTypedExpression<Dimensions>(d => d.SerialDecodingTableRowHeight), typeof(int), typeof(Dimensions), new PropertyMetadata(ValueTable.GetInt(37)));
            SerialDecodingTableRowHeightProperty = SerialDecodingTableRowHeightKey.DependencyProperty;

            BorderWidthKey = DependencyProperty.RegisterReadOnly(ExpressionExtensions.GetPropertyNameFromTypedExpression<Dimensions>(d => d.BorderWidth), typeof(int), typeof(Dimensions), new PropertyMetadata(ValueTable.GetInt(4)));
            BorderWidthProperty = BorderWidthKey.DependencyProperty;

            // The one-, two- and three-button widths are independent lookups with different
            // arguments. None is derived from another or from TwoOrThreeHorizontalSpacing, so
            // keeping them consistent is left to the values in ValueTable.
            OneButtonWidthKey = DependencyProperty.RegisterReadOnly(ExpressionExtensions.GetPropertyNameFromTypedExpression<Dimensions>(d => d.OneButtonWidth), typeof(int), typeof(Dimensions), new PropertyMetadata(ValueTable.GetInt(38)));
            OneButtonWidthProperty = OneButtonWidthKey.DependencyProperty;

            TwoButtonWidthKey = DependencyProperty.RegisterReadOnly(ExpressionExtensions.GetPropertyNameFromTypedExpression<Dimensions>(d => d.TwoButtonWidth), typeof(int), typeof(Dimensions), new PropertyMetadata(ValueTable.GetInt(65)));
            TwoButtonWidthProperty = TwoButtonWidthKey.DependencyProperty;

            ThreeButtonWidthKey = DependencyProperty.RegisterReadOnly(ExpressionExtensions.GetPropertyNameFromTypedExpression<Dimensions>(d => d.ThreeButtonWidth), typeof(int), typeof(Dimensions), new PropertyMetadata(ValueTable.GetInt(29)));
            ThreeButtonWidthProperty = ThreeButtonWidthKey.DependencyProperty;

            TwoOrThreeHorizontalSpacingKey = DependencyProperty.RegisterReadOnly(ExpressionExtensions.GetPropertyNameFromTypedExpression<Dimensions>(d => d.TwoOrThreeHorizontalSpacing), typeof(int), typeof(Dimensions), new PropertyMetadata(ValueTable.GetInt(20)));
            TwoOrThreeHorizontalSpacingProperty = TwoOrThreeHorizontalSpacingKey.DependencyProperty;

            PropertiesSheetItemWidthKey = DependencyProperty.RegisterReadOnly(ExpressionExtensions.GetPropertyNameFromTypedExpression<Dimensions>(d => d.PropertiesSheetItemWidth), typeof(int), typeof(Dimensions), new PropertyMetadata(ValueTable.GetInt(66)));
            PropertiesSheetItemWidthProperty = PropertiesSheetItemWidthKey.DependencyProperty;

            // MinimumTextAnnotationSize uses the SizeF type from the imported drawing namespace.
            // Both dimensions pass the same GetFloat argument, so the default is square whenever
            // that lookup is consistent. The boxed default must be exactly that SizeF type for
            // registration to succeed.
            MinimumTextAnnotationSizeKey = DependencyProperty.RegisterReadOnly(ExpressionExtensions.GetPropertyNameFromTypedExpression<Dimensions>(d => d.MinimumTextAnnotationSize), typeof(SizeF), typeof(Dimensions), new PropertyMetadata(new SizeF(ValueTable.GetFloat(3), ValueTable.GetFloat(3))));
            MinimumTextAnnotationSizeProperty = MinimumTextAnnotationSizeKey.DependencyProperty;

            // Registered with Register rather than RegisterReadOnly, so no key is produced and the
            // identifier alone can write. The declared type is int, so SetValue must be given an
            // int. SetValue(ControlLabelVerticalDistanceProperty, 12) is accepted, while 12.5 or
            // even 12.0 is rejected with ArgumentException, even though the wrapper returns
            // double.
            ControlLabelVerticalDistanceProperty = DependencyProperty.Register(ExpressionExtensions.GetPropertyNameFromTypedExpression<Dimensions>(d => d.ControlLabelVerticalDistance), typeof(int), typeof(Dimensions), new PropertyMetadata(ValueTable.GetInt(36)));

            // Same writable int registration as ControlLabelVerticalDistance. It is the other
            // property in this class that has no key.
            InfoButtonLeftPaddingProperty = DependencyProperty.Register(ExpressionExtensions.GetPropertyNameFromTypedExpression<Dimensions>(d => d.InfoButtonLeftPadding), typeof(int), typeof(Dimensions), new PropertyMetadata(ValueTable.GetInt(15)));

            // Registered after the two writable properties. Its name must differ from every
            // earlier registration on Dimensions, or this call throws.
            ProbeRangesListWidthKey = DependencyProperty.RegisterReadOnly(ExpressionExtensions.GetPropertyNameFromTypedExpression<Dimensions>(d => d.ProbeRangesListWidth), typeof(int), typeof(Dimensions), new PropertyMetadata(ValueTable.GetInt(67)));
            ProbeRangesListWidthProperty = ProbeRangesListWidthKey.DependencyProperty;

            ProbeRangesViewWidthKey = DependencyProperty.RegisterReadOnly(ExpressionExtensions.GetPropertyNameFromTypedExpression<Dimensions>(d => d.ProbeRangesViewWidth), typeof(int), typeof(Dimensions), new PropertyMetadata(ValueTable.GetInt(68)));
            ProbeRangesViewWidthProperty = ProbeRangesViewWidthKey.DependencyProperty;
        }

        /// <summary>
        /// Every wrapper is get-only and reads the effective value through GetValue. That yields
        /// the metadata default unless a value was set on this instance. The (int) cast is an
        /// unboxing, and it succeeds because the type check at registration and on SetValue keeps a
        /// non-int out.
        /// </summary>
        public int CornerRadiusCircle
        {
            get => (int)GetValue(CornerRadiusCircleProperty);
        }

        public int CornerRadiusLarge
        {
            get => (int)GetValue(CornerRadiusLargeProperty);
        }

        public int CornerRadiusNormal
        {
            get => (int)GetValue(CornerRadiusNormalProperty);
        }

        public int CornerRadiusSmall
        {
            get => (int)GetValue(CornerRadiusSmallProperty);
        }

        public int CornerRadiusNone
        {
            get => (int)GetValue(CornerRadiusNoneProperty);
        }

        public int ControlHeight
        {
            get => (int)GetValue(ControlHeightProperty);
        }

        public int SplitterThickness
        {
            get => (int)GetValue(SplitterThicknessProperty);
        }

        public int EntryFieldWidth
        {
            get => (int)GetValue(EntryFieldWidthProperty);
        }

        public int SaveLightboxSaveAndUploadPanelWidth
        {
            get => (int)GetValue(SaveLightboxSaveAndUploadPanelWidthProperty);
        }

        public int SaveScreenMultiStateButtonWidth
        {
            get => (int)GetValue(SaveScreenMultiStateButtonWidthProperty);
        }

        /// <summary>
        /// Unboxing a struct returns a copy, so assigning Width on the result does not change the
        /// value stored on the instance.
        /// </summary>
        public System.Windows.Size MinViewportSize
        {
            get => (System.Windows.Size)GetValue(MinViewportSizeProperty);
        }

        public int VehicleDetailsControlWidth
        {
            get => (int)GetValue(VehicleDetailsControlWidthProperty);
        }

        public int VehicleDetailsLabelColumnWidth
        {
            get => (int)GetValue(VehicleDetailsLabelColumnWidthProperty);
        }

        public int VehicleDetailsNotesHeight
        {
            get => (int)GetValue(VehicleDetailsNotesHeightProperty);
        }

        public int ChannelLabelsNameLabelWidth
        {
            get => (int)GetValue(ChannelLabelsNameLabelWidthProperty);
        }

        public int ChannelLabelsChannelPresetBoxWidth
        {
            get => (int)GetValue(ChannelLabelsChannelPresetBoxWidthProperty);
        }

        public int AutoCompleteListBoxWidth
        {
            get => (int)GetValue(AutoCompleteListBoxWidthProperty);
        }

        public int AutoCompleteListBoxPopUpWidth
        {
            get => (int)GetValue(AutoCompleteListBoxPopUpWidthProperty);
        }

        public int AutoCompleteListBoxPopUpHeight
        {
            get => (int)GetValue(AutoCompleteListBoxPopUpHeightProperty);
        }

        public int AutoCompleteListBoxTopButtonWidth
        {
            get => (int)GetValue(AutoCompleteListBoxTopButtonWidthProperty);
        }

        public int AutoCompleteListBoxTopButtonHeight
        {
            get => (int)GetValue(AutoCompleteListBoxTopButtonHeightProperty);
        }

        public int AutoCompleteListBoxItemWidth
        {
            get => (int)GetValue(AutoCompleteListBoxItemWidthProperty);
        }

        public int AutoCompleteListBoxChannelLabelsPopupWidth
        {
            get => (int)GetValue(AutoCompleteListBoxChannelLabelsPopupWidthProperty);
        }

        public int OptionsPanelWidth
        {
            get => (int)GetValue(OptionsPanelWidthProperty);
        }

        public int AvailablePanelWidthNoScroll
        {
            get => (int)GetValue(AvailablePanelWidthNoScrollProperty);
        }

        public int LabelHeight
        {
            get => (int)GetValue(LabelHeightProperty);
        }

        public int ChannelLabelsMaxHeight
        {
            get => (int)GetValue(ChannelLabelsMaxHeightProperty);
        }

        public int SerialDecodingTableRowHeight
        {
            get => (int)GetValue(SerialDecodingTableRowHeightProperty);
        }

        public int BorderWidth
        {
            get => (int)GetValue(BorderWidthProperty);
        }

        public int OneButtonWidth
        {
            get => (int)GetValue(OneButtonWidthProperty);
        }

        public int TwoButtonWidth
        {
            get => (int)GetValue(TwoButtonWidthProperty);
        }

        public int ThreeButtonWidth
        {
            get => (int)GetValue(ThreeButtonWidthProperty);
        }

        public int TwoOrThreeHorizontalSpacing
        {
            get => (int)GetValue(TwoOrThreeHorizontalSpacingProperty);
        }

        public int PropertiesSheetItemWidth
        {
            get => (int)GetValue(PropertiesSheetItemWidthProperty);
        }

        /// <summary>
        /// Unboxes to the registered SizeF type. The value-type check on registration and SetValue
        /// keeps anything else from being stored under this identifier.
        /// </summary>
        public SizeF MinimumTextAnnotationSize
        {
            get => (SizeF)GetValue(MinimumTextAnnotationSizeProperty);
        }

        /// <summary>
        /// Unboxes the stored int first and then widens it to double. Unboxing straight to double
        /// would throw InvalidCastException because the box holds an int. A stored 12 comes back as
        /// 12.0.
        /// </summary>
        public double ControlLabelVerticalDistance
        {
            get => (int)GetValue(ControlLabelVerticalDistanceProperty);
        }

        /// <summary>
        /// Same int-then-double read as ControlLabelVerticalDistance, so a stored 7 returns 7.0.
        /// Values written through the identifier must still be ints.
        /// </summary>
        public double InfoButtonLeftPadding
        {
            get => (int)GetValue(InfoButtonLeftPaddingProperty);
        }

        /// <summary>
        /// Reads the read-only probe-range width from the metadata default, since this class never
        /// calls SetValue with its key.
        /// </summary>
        public int ProbeRangesListWidth
        {
            get => (int)GetValue(ProbeRangesListWidthProperty);
        }

        public int ProbeRangesViewWidth
        {
            get => (int)GetValue(ProbeRangesViewWidthProperty);
        }
    }
}
