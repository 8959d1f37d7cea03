/*
 * Adds a CornerRadius dependency property to a selectable button so templates can bind the corner
 * rounding per instance.
 */
using System.Windows;
using Converters;
using Velbebex.MVVM.Extensions;

namespace GarraRio.Wpf.Controls.Buttons
{
    internal sealed class CollectionButton : SelectedButton
    {
        #region Dependency Properties
        /// <summary>
        /// The default is a uniform radius taken from CornerRadii.CornerRadiusNormal. The
        /// registered name comes from the wrapper property, so the two stay in step.
        /// </summary>
        public static readonly DependencyProperty CornerRadiusProperty = DependencyProperty.Register(ExpressionExtensions.GetPropertyNameFromTypedExpression<CollectionButton>(x => x.CornerRadius), typeof(CornerRadius), typeof(CollectionButton), new UIPropertyMetadata(new CornerRadius(CornerRadii.CornerRadiusNormal)));
        #endregion
        public CornerRadius CornerRadius
        {
            get { return (CornerRadius)GetValue(CornerRadiusProperty); }
            set { SetValue(CornerRadiusProperty, value); }
        }
    }
}
