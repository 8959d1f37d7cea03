/*
 * Holds the up/down group's sizes as read-only dependency properties, so XAML can bind to them on
 * an instance. Each property is registered once, when the type is initialized, with a default from
 * the matching constants in the services layer; the margin property's default is built from
 * CornerRadii instead. The keys are internal, so only code in this assembly can change a value,
 * through SetValue with the key. Each accessor reads the current value with GetValue and casts it
 * to int.
 */
using System.Windows;
using Converters;
using Velbebex.MVVM.Extensions;


namespace GarraRio.Wpf.Helpers.Definitions
{
    /// <summary>
    /// Defines the dimensions for the up/down group control.
    /// These are dependency properties so that the control
    /// can adapt accordingly at runtime based on what the skin and monitor settings are.
    /// </summary>

    internal sealed class UpDownGroupDimensions : DependencyObject
    {
        #region NormalHeight
        /// <summary>
        /// The registered name comes from the lambda over the accessor, so it follows a rename of
        /// that property. The registration must appear above the public DependencyProperty field
        /// that reads it, because static fields are initialized in textual order: moved below, the
        /// key would still be null when read and type initialization would fail.
        /// </summary>
        internal static readonly DependencyPropertyKey NormalHeightKey =
            DependencyProperty.RegisterReadOnly(
                ExpressionExtensions.GetPropertyNameFromTypedExpression<UpDownGroupDimensions>(x => x.NormalHeight),
                typeof(int), typeof(UpDownGroupDimensions),
                new PropertyMetadata(Velbebex.Services.Definitions.UpDownGroupDimensions.NormalHeight));

        /// <summary> NormalHeight </summary>
        public static DependencyProperty NormalHeightProperty = NormalHeightKey.DependencyProperty;
        /// <summary> NormalHeight accessor </summary>
        public int NormalHeight => (int)GetValue(NormalHeightProperty);
        #endregion

        #region SmallHeight
        /// <summary>
        /// Same pattern as NormalHeight: read-only int, default from the services constants, key
        /// kept internal.
        /// </summary>
        internal static readonly DependencyPropertyKey SmallHeightKey =
            DependencyProperty.RegisterReadOnly(
                ExpressionExtensions.GetPropertyNameFromTypedExpression<UpDownGroupDimensions>(x => x.SmallHeight),
                typeof(int), typeof(UpDownGroupDimensions),
                new PropertyMetadata(Velbebex.Services.Definitions.UpDownGroupDimensions.SmallHeight));
        /// <summary> SmallHeight </summary>
        public static DependencyProperty SmallHeightProperty = SmallHeightKey.DependencyProperty;
        /// <summary> SmallHeight accessor </summary>
        public int SmallHeight => (int)GetValue(SmallHeightProperty);
        #endregion

        #region NormalWidth
        /// <summary>
        /// Read-only int registered the same way; its default also comes from the services
        /// constants.
        /// </summary>
        internal static readonly DependencyPropertyKey NormalWidthKey =
            DependencyProperty.RegisterReadOnly(
                ExpressionExtensions.GetPropertyNameFromTypedExpression<UpDownGroupDimensions>(x => x.NormalWidth),
                typeof(int), typeof(UpDownGroupDimensions),
                new PropertyMetadata(Velbebex.Services.Definitions.UpDownGroupDimensions.NormalWidth));

        /// <summary> NormalWidth </summary>
        public static DependencyProperty NormalWidthProperty = NormalWidthKey.DependencyProperty;
        /// <summary> NormalWidth accessor </summary>
        public int NormalWidth => (int)GetValue(NormalWidthProperty);
        #endregion

        #region NormalInternalWidth
        /// <summary>
        /// Registered as int, so any value set through the key must be an int for the accessor's
        /// cast to succeed.
        /// </summary>
        internal static readonly DependencyPropertyKey NormalInternalWidthKey =
            DependencyProperty.RegisterReadOnly(
                ExpressionExtensions.GetPropertyNameFromTypedExpression<UpDownGroupDimensions>(x => x.NormalInternalWidth),
                typeof(int), typeof(UpDownGroupDimensions),
                new PropertyMetadata(Velbebex.Services.Definitions.UpDownGroupDimensions.NormalInternalWidth));

        /// <summary> NormalInternalWidth </summary>
        public static DependencyProperty NormalInternalWidthProperty = NormalInternalWidthKey.DependencyProperty;
        /// <summary> NormalInternalWidth accessor </summary>
        public int NormalInternalWidth => (int)GetValue(NormalInternalWidthProperty);
        #endregion

        #region SmallImageHeightAndWidth
        /// <summary>
        /// One int value, default from the services constants, read by the accessor below.
        /// </summary>
        internal static readonly DependencyPropertyKey SmallImageHeightAndWidthKey =
            DependencyProperty.RegisterReadOnly(
                ExpressionExtensions.GetPropertyNameFromTypedExpression<UpDownGroupDimensions>(x => x.SmallImageHeightAndWidth),
                typeof(int), typeof(UpDownGroupDimensions),
                new PropertyMetadata(Velbebex.Services.Definitions.UpDownGroupDimensions.SmallImageHeightAndWidth));

        /// <summary> SmallImageHeightAndWidth </summary>
        public static DependencyProperty SmallImageHeightAndWidthProperty = SmallImageHeightAndWidthKey.DependencyProperty;
        /// <summary> SmallImageHeightAndWidth accessor </summary>
        public int SmallImageHeightAndWidth => (int)GetValue(SmallImageHeightAndWidthProperty);
        #endregion

        #region SmallLabelHeight
        /// <summary>
        /// Registered the same way as the other int dimensions, with its default from the services
        /// constants.
        /// </summary>
        internal static readonly DependencyPropertyKey SmallLabelHeightKey =
            DependencyProperty.RegisterReadOnly(
                ExpressionExtensions.GetPropertyNameFromTypedExpression<UpDownGroupDimensions>(x => x.SmallLabelHeight),
                typeof(int), typeof(UpDownGroupDimensions),
                new PropertyMetadata(Velbebex.Services.Definitions.UpDownGroupDimensions.SmallLabelHeight));

        /// <summary> SmallLabelHeight </summary>
        public static DependencyProperty SmallLabelHeightProperty = SmallLabelHeightKey.DependencyProperty;
        /// <summary> SmallLabelHeight accessor </summary>
        public int SmallLabelHeight => (int) GetValue(SmallLabelHeightProperty);
        #endregion

        #region VirtualLozengeInternalMargin
        /// <summary>
        /// Unlike the others, this is stored as a Thickness, with CornerRadii.CornerRadiusNormal on
        /// the left and right and zero on the top and bottom.
        /// </summary>
        internal static readonly DependencyPropertyKey VirtualLozengeInternalMarginKey =
            DependencyProperty.RegisterReadOnly(
                ExpressionExtensions.GetPropertyNameFromTypedExpression<UpDownGroupDimensions>(x => x.VirtualLozengeInternalMargin),
                typeof(Thickness), typeof(UpDownGroupDimensions),
                new PropertyMetadata(new Thickness(CornerRadii.CornerRadiusNormal, 0, CornerRadii.CornerRadiusNormal, 0)));
        /// <summary>
        /// Read-only, so a XAML binding on it must be OneWay.
        /// </summary>
        public static DependencyProperty VirtualLozengeInternalMarginProperty = VirtualLozengeInternalMarginKey.DependencyProperty;
        /// <summary>
        /// Only the Left side reaches callers, truncated to int: a Left of 4.7 gives 4, and Top,
        /// Right and Bottom are never read here.
        /// </summary>
        public int VirtualLozengeInternalMargin => (int)((Thickness)GetValue(VirtualLozengeInternalMarginProperty)).Left;
        #endregion
    }
}
