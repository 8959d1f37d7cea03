/*
 * Exposes a fixed set of button, image, tab item and expander sizes as read-only WPF dependency
 * properties, so that views can read them from an instance. Each size is registered as an int,
 * with its default in the property metadata. A CLR getter reads each size back through GetValue.
 * The internal keys are the only way to write a value, and this class writes none, so an instance
 * reports the metadata defaults unless code holding a key sets them. Static fields initialize in
 * textual order, and each public property field depends on that order.
 */
using System;
using System.Windows;
using System.Diagnostics.CodeAnalysis;
using System.Linq.Expressions;
using Velbebex.MVVM.Extensions;

namespace GarraRio.Wpf.Helpers.Definitions
{
    /// <summary>
    ///     Defines the width and height of a normal or large button.
    /// </summary>
    internal sealed class ButtonDimensions : DependencyObject
    {
        /// <summary>
        /// The registered name comes from the lambda that selects the NormalHeight property rather
        /// than from a string literal. The default 34 is an int literal, which matches the
        /// registered typeof(int).
        /// </summary>
        internal static readonly DependencyPropertyKey NormalHeightKey =
            DependencyProperty.RegisterReadOnly(
                ((Expression<Func<ButtonDimensions, object>>)(dims => dims.NormalHeight)).GetPropertyNameFromTypedExpression(),
                typeof(int),
                typeof(ButtonDimensions),
                new PropertyMetadata(34));
        /// <summary>
        /// This public handle is taken from the key, so it must stay below NormalHeightKey. Static
        /// initializers run top to bottom, and reading the key before it is assigned would throw
        /// and fail the type initializer.
        /// </summary>
        [SuppressMessage(
            "Microsoft.StyleCop.CSharp.NamingRules",
            "SA1310:FieldNamesMustNotContainUnderscore",
            Justification = "Commonly used for DependnecyPropeties")]
        public static DependencyProperty NormalHeightProperty = NormalHeightKey.DependencyProperty;

        /// <summary>
        /// The default width is 57, which NormalWidth reads back as 57.0.
        /// </summary>
        internal static readonly DependencyPropertyKey NormalWidthKey =
            DependencyProperty.RegisterReadOnly(
                ((Expression<Func<ButtonDimensions, object>>)(dims => dims.NormalWidth)).GetPropertyNameFromTypedExpression(),
                typeof(int),
                typeof(ButtonDimensions),
                new PropertyMetadata(57));
        /// <summary>
        /// Readers pass this field to GetValue. Calling SetValue with it instead of the key throws,
        /// because the property was registered as read-only.
        /// </summary>
        [SuppressMessage(
            "Microsoft.StyleCop.CSharp.NamingRules",
            "SA1310:FieldNamesMustNotContainUnderscore",
            Justification = "Commonly used for DependnecyPropeties")]
        public static DependencyProperty NormalWidthProperty = NormalWidthKey.DependencyProperty;

        /// <summary>
        /// This follows the same pattern, with an int default of 110 for LargeWidth.
        /// </summary>
        internal static readonly DependencyPropertyKey LargeWidthKey =
            DependencyProperty.RegisterReadOnly(
                ((Expression<Func<ButtonDimensions, object>>)(dims => dims.LargeWidth)).GetPropertyNameFromTypedExpression(),
                typeof(int),
                typeof(ButtonDimensions),
                new PropertyMetadata(110));
        [SuppressMessage(
            "Microsoft.StyleCop.CSharp.NamingRules",
            "SA1310:FieldNamesMustNotContainUnderscore",
            Justification = "Commonly used for DependnecyPropeties")]
        public static DependencyProperty LargeWidthProperty = LargeWidthKey.DependencyProperty;

        /// <summary>
        /// The default here is 143, wider than LargeWidth's 110. The two are independent
        /// properties, so changing one default does not move the other.
        /// </summary>
        internal static readonly DependencyPropertyKey LargeLightBoxWidthKey =
            DependencyProperty.RegisterReadOnly(
                ((Expression<Func<ButtonDimensions, object>>)(dims => dims.LargeLightBoxWidth)).GetPropertyNameFromTypedExpression(),
                typeof(int),
                typeof(ButtonDimensions),
                new PropertyMetadata(143));
        /// <summary>
        /// Like every public property field in this class, this one is only a reading handle.
        /// Writes need LargeLightBoxWidthKey, which is internal to the assembly.
        /// </summary>
        [SuppressMessage(
            "Microsoft.StyleCop.CSharp.NamingRules",
            "SA1310:FieldNamesMustNotContainUnderscore",
            Justification = "Commonly used for DependnecyPropeties")]
        public static DependencyProperty LargeLightBoxWidthProperty = LargeLightBoxWidthKey.DependencyProperty;

        /// <summary>
        /// NormalLabelWidth defaults to 35. No code ties it to NormalHeight's 34 or to any other
        /// size.
        /// </summary>
        internal static readonly DependencyPropertyKey NormalLabelWidthKey =
            DependencyProperty.RegisterReadOnly(
                ((Expression<Func<ButtonDimensions, object>>)(dims => dims.NormalLabelWidth)).GetPropertyNameFromTypedExpression(),
                typeof(int),
                typeof(ButtonDimensions),
                new PropertyMetadata(35));
        [SuppressMessage(
            "Microsoft.StyleCop.CSharp.NamingRules",
            "SA1310:FieldNamesMustNotContainUnderscore",
            Justification = "Commonly used for DependnecyPropeties")]
        public static DependencyProperty NormalLabelWidthProperty = NormalLabelWidthKey.DependencyProperty;

        /// <summary>
        /// NormalImageWidth and NormalImageHeight both default to 48, which gives a square image.
        /// Each has its own key, so they can be set apart.
        /// </summary>
        internal static readonly DependencyPropertyKey NormalImageWidthKey =
            DependencyProperty.RegisterReadOnly(
                ((Expression<Func<ButtonDimensions, object>>)(dims => dims.NormalImageWidth)).GetPropertyNameFromTypedExpression(),
                typeof(int),
                typeof(ButtonDimensions),
                new PropertyMetadata(48));
        [SuppressMessage(
            "Microsoft.StyleCop.CSharp.NamingRules",
            "SA1310:FieldNamesMustNotContainUnderscore",
            Justification = "Commonly used for DependnecyPropeties")]
        public static DependencyProperty NormalImageWidthProperty = NormalImageWidthKey.DependencyProperty;

        /// <summary>
        /// This has the same 48 default as the width above. A change to one literal does not change
        /// the other.
        /// </summary>
        internal static readonly DependencyPropertyKey NormalImageHeightKey =
            DependencyProperty.RegisterReadOnly(
                ((Expression<Func<ButtonDimensions, object>>)(dims => dims.NormalImageHeight)).GetPropertyNameFromTypedExpression(),
                typeof(int),
                typeof(ButtonDimensions),
                new PropertyMetadata(48));
        [SuppressMessage(
            "Microsoft.StyleCop.CSharp.NamingRules",
            "SA1310:FieldNamesMustNotContainUnderscore",
            Justification = "Commonly used for DependnecyPropeties")]
        public static DependencyProperty NormalImageHeightProperty = NormalImageHeightKey.DependencyProperty;

        /// <summary>
        /// SmallImageWidth and the SmallImageHeight below each default to 22.
        /// </summary>
        internal static readonly DependencyPropertyKey SmallImageWidthKey =
            DependencyProperty.RegisterReadOnly(
                ((Expression<Func<ButtonDimensions, object>>)(dims => dims.SmallImageWidth)).GetPropertyNameFromTypedExpression(),
                typeof(int),
                typeof(ButtonDimensions),
                new PropertyMetadata(22));
        [SuppressMessage(
            "Microsoft.StyleCop.CSharp.NamingRules",
            "SA1310:FieldNamesMustNotContainUnderscore",
            Justification = "Commonly used for DependnecyPropeties")]
        public static DependencyProperty SmallImageWidthProperty = SmallImageWidthKey.DependencyProperty;

        /// <summary>
        /// This key pairs with SmallImageWidthKey, and its int default is 22.
        /// </summary>
        internal static readonly DependencyPropertyKey SmallImageHeightKey =
            DependencyProperty.RegisterReadOnly(
                ((Expression<Func<ButtonDimensions, object>>)(dims => dims.SmallImageHeight)).GetPropertyNameFromTypedExpression(),
                typeof(int),
                typeof(ButtonDimensions),
                new PropertyMetadata(22));

        [SuppressMessage(
            "Microsoft.StyleCop.CSharp.NamingRules",
            "SA1310:FieldNamesMustNotContainUnderscore",
            Justification = "Commonly used for DependnecyPropeties")]
        public static DependencyProperty SmallImageHeightProperty = SmallImageHeightKey.DependencyProperty;

        /// <summary>
        /// GuidedFlowTabItemHeight defaults to 20.
        /// </summary>
        internal static readonly DependencyPropertyKey GuidedFlowTabItemHeightKey =
            DependencyProperty.RegisterReadOnly(
                ((Expression<Func<ButtonDimensions, object>>)(dims => dims.GuidedFlowTabItemHeight)).GetPropertyNameFromTypedExpression(),
                typeof(int),
                typeof(ButtonDimensions),
                new PropertyMetadata(20));

        [SuppressMessage(
            "Microsoft.StyleCop.CSharp.NamingRules",
            "SA1310:FieldNamesMustNotContainUnderscore",
            Justification = "Commonly used for DependnecyPropeties")]
        public static DependencyProperty GuidedFlowTabItemHeightProperty = GuidedFlowTabItemHeightKey.DependencyProperty;

        /// <summary>
        /// ExpanderHeight defaults to 36. Unlike most getters in this class, its getter returns
        /// int.
        /// </summary>
        internal static readonly DependencyPropertyKey ExpanderHeightKey =
            DependencyProperty.RegisterReadOnly(
                ((Expression<Func<ButtonDimensions, object>>)(dims => dims.ExpanderHeight)).GetPropertyNameFromTypedExpression(),
                typeof(int),
                typeof(ButtonDimensions),
                new PropertyMetadata(36));

        [SuppressMessage(
            "Microsoft.StyleCop.CSharp.NamingRules",
            "SA1310:FieldNamesMustNotContainUnderscore",
            Justification = "Commonly used for DependnecyPropeties")]
        public static DependencyProperty ExpanderHeightProperty = ExpanderHeightKey.DependencyProperty;

        /// <summary>
        /// ExpanderHeightWithInfo defaults to 25, which is smaller than ExpanderHeight's 36.
        /// </summary>
        internal static readonly DependencyPropertyKey ExpanderHeightWithInfoKey =
            DependencyProperty.RegisterReadOnly(
                ((Expression<Func<ButtonDimensions, object>>)(dims => dims.ExpanderHeightWithInfo)).GetPropertyNameFromTypedExpression(),
                typeof(int),
                typeof(ButtonDimensions),
                new PropertyMetadata(25));

        [SuppressMessage(
            "Microsoft.StyleCop.CSharp.NamingRules",
            "SA1310:FieldNamesMustNotContainUnderscore",
            Justification = "Commonly used for DependnecyPropeties")]
        public static DependencyProperty ExpanderHeightWithInfoProperty = ExpanderHeightWithInfoKey.DependencyProperty;

        /// <summary>
        ///     Height of the small lightbox button.
        /// </summary>
        internal static readonly DependencyPropertyKey SmallLightBoxButtonHeightKey =
            DependencyProperty.RegisterReadOnly(
                ((Expression<Func<ButtonDimensions, object>>)(dims => dims.SmallLightBoxButtonHeight)).GetPropertyNameFromTypedExpression(),
                typeof(int),
                typeof(ButtonDimensions),
                new PropertyMetadata(Velbebex.Services.Definitions.Buttons.ButtonDimensions.SmallLightBoxButtonHeight));
        /// <summary>
        /// The default above is read from the constant of the same name on the ButtonDimensions
        /// type in the Velbebex services namespace, when this type initializes. That constant must
        /// be an int, because WPF rejects a default whose type differs from the registered
        /// typeof(int) and the type initializer would then fail.
        /// </summary>
        [SuppressMessage(
            "Microsoft.StyleCop.CSharp.NamingRules",
            "SA1310:FieldNamesMustNotContainUnderscore",
            Justification = "Commonly used for DependnecyPropeties")]
        public static DependencyProperty SmallLightBoxButtonHeightProperty = SmallLightBoxButtonHeightKey.DependencyProperty;

        /// <summary>
        ///     Width of the small lightbox button.
        /// </summary>
        internal static readonly DependencyPropertyKey SmallLightBoxButtonWidthKey =
            DependencyProperty.RegisterReadOnly(
                ((Expression<Func<ButtonDimensions, object>>)(dims => dims.SmallLightBoxButtonWidth)).GetPropertyNameFromTypedExpression(),
                typeof(int),
                typeof(ButtonDimensions),
                new PropertyMetadata(Velbebex.Services.Definitions.Buttons.ButtonDimensions.SmallLightBoxButtonWidth));

        /// <summary>
        /// This width default comes from the services constant in the same way. Changing that
        /// constant alters the default here without any edit to this class.
        /// </summary>
        [SuppressMessage(
            "Microsoft.StyleCop.CSharp.NamingRules",
            "SA1310:FieldNamesMustNotContainUnderscore",
            Justification = "Commonly used for DependnecyPropeties")]
        public static DependencyProperty SmallLightBoxButtonWidthProperty = SmallLightBoxButtonWidthKey.DependencyProperty;

        /// <summary>
        ///     Height of the lightbox button.
        /// </summary>
        internal static readonly DependencyPropertyKey LightBoxButtonHeightKey =
            DependencyProperty.RegisterReadOnly(
                ((Expression<Func<ButtonDimensions, object>>)(dims => dims.LightBoxButtonHeight)).GetPropertyNameFromTypedExpression(),
                typeof(int),
                typeof(ButtonDimensions),
                new PropertyMetadata(Velbebex.Services.Definitions.Buttons.ButtonDimensions.LightBoxButtonHeight));

        /// <summary>
        /// LightBoxButtonHeight also draws its default from the services constant. This class has
        /// no matching width property for the regular lightbox button.
        /// </summary>
        [SuppressMessage(
            "Microsoft.StyleCop.CSharp.NamingRules",
            "SA1310:FieldNamesMustNotContainUnderscore",
            Justification = "Commonly used for DependnecyPropeties")]
        public static DependencyProperty LightBoxButtonHeightProperty = LightBoxButtonHeightKey.DependencyProperty;

        /// <summary>
        /// The default width is 420, the largest literal in the class.
        /// </summary>
        internal static readonly DependencyPropertyKey VelbebexAiSeededPromptButtonWidthKey =
            DependencyProperty.RegisterReadOnly(
                ((Expression<Func<ButtonDimensions, object>>)(dims => dims.VelbebexAiSeededPromptButtonWidth)).GetPropertyNameFromTypedExpression(),
                typeof(int),
                typeof(ButtonDimensions),
                new PropertyMetadata(420));

        [SuppressMessage(
            "Microsoft.StyleCop.CSharp.NamingRules",
            "SA1310:FieldNamesMustNotContainUnderscore",
            Justification = "Commonly used for DependnecyPropeties")]
        public static DependencyProperty VelbebexAiSeededPromptButtonWidthProperty = VelbebexAiSeededPromptButtonWidthKey.DependencyProperty;

       /// <summary>
       /// The default height is 24, so with the width above the button defaults to 420 by 24.
       /// </summary>
       internal static readonly DependencyPropertyKey VelbebexAiSeededPromptButtonHeightKey =
            DependencyProperty.RegisterReadOnly(
                ((Expression<Func<ButtonDimensions, object>>)(dims => dims.VelbebexAiSeededPromptButtonHeight)).GetPropertyNameFromTypedExpression(),
                typeof(int),
                typeof(ButtonDimensions),
                new PropertyMetadata(24));

        [SuppressMessage(
            "Microsoft.StyleCop.CSharp.NamingRules",
            "SA1310:FieldNamesMustNotContainUnderscore",
            Justification = "Commonly used for DependnecyPropeties")]
        public static DependencyProperty VelbebexAiSeededPromptButtonHeightProperty = VelbebexAiSeededPromptButtonHeightKey.DependencyProperty;

        /// <summary>
        /// GetValue returns object, and the (int) cast unboxes it. This works because registration
        /// fixes the stored type as int. The result then widens implicitly to double, so the
        /// default 34 comes back as 34.0.
        /// </summary>
        public double NormalHeight => (int)this.GetValue(NormalHeightProperty);

        /// <summary>
        /// With no write through the key, this returns 57.0.
        /// </summary>
        public double NormalWidth => (int)this.GetValue(NormalWidthProperty);

        /// <summary>
        /// By default this returns 110.0.
        /// </summary>
        public double LargeWidth => (int)this.GetValue(LargeWidthProperty);

        /// <summary>
        /// By default this returns 143.0. The cast would throw only if the stored value were not a
        /// boxed int, which registration prevents.
        /// </summary>
        public double LargeLightBoxWidth => (int)this.GetValue(LargeLightBoxWidthProperty);

        /// <summary>
        /// This returns 35.0 unless code holding NormalLabelWidthKey has set another value.
        /// </summary>
        public double NormalLabelWidth => (int)this.GetValue(NormalLabelWidthProperty);

        /// <summary>
        /// This returns 48.0 by default, the same as NormalImageHeight.
        /// </summary>
        public double NormalImageWidth => (int)this.GetValue(NormalImageWidthProperty);

        public double NormalImageHeight => (int)this.GetValue(NormalImageHeightProperty);

        /// <summary>
        /// Both small image getters return 22.0 by default.
        /// </summary>
        public double SmallImageWidth => (int)this.GetValue(SmallImageWidthProperty);

        public double SmallImageHeight => (int)this.GetValue(SmallImageHeightProperty);

        /// <summary>
        /// This returns 20.0 by default.
        /// </summary>
        public double GuidedFlowTabItemHeight => (int)this.GetValue(GuidedFlowTabItemHeightProperty);

        /// <summary>
        /// This getter returns int, so it and ExpanderHeightWithInfo give 36 and 25 without the
        /// conversion to double that the other getters apply.
        /// </summary>
        public int ExpanderHeight => (int)this.GetValue(ExpanderHeightProperty);

        /// <summary>
        /// By default this returns 25.
        /// </summary>
        public int ExpanderHeightWithInfo => (int)this.GetValue(ExpanderHeightWithInfoProperty);

        /// <summary>
        /// This returns the services constant's value as a double, unless the key has been used to
        /// set another value.
        /// </summary>
        public double SmallLightBoxButtonHeight => (int)this.GetValue(SmallLightBoxButtonHeightProperty);

        /// <summary>
        /// This follows the same path as the height above, reading the services constant's width as
        /// a double.
        /// </summary>
        public double SmallLightBoxButtonWidth => (int)this.GetValue(SmallLightBoxButtonWidthProperty);

        /// <summary>
        /// This returns the services LightBoxButtonHeight constant, widened to double.
        /// </summary>
        public double LightBoxButtonHeight => (int)this.GetValue(LightBoxButtonHeightProperty);

        /// <summary>
        /// The stored 420 is unboxed and then widened to 420.0.
        /// </summary>
        public double VelbebexAiSeededPromptButtonWidth => (int)this.GetValue(VelbebexAiSeededPromptButtonWidthProperty);

       /// <summary>
       /// The stored 24 is unboxed and widened to 24.0. Like every other size, it can change only
       /// through its internal key.
       /// </summary>
       public double VelbebexAiSeededPromptButtonHeight => (int)this.GetValue(VelbebexAiSeededPromptButtonHeightProperty);
    }
}
