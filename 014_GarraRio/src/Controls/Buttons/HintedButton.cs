/*
 * Extends the selected button with a hint flag, an integer text padding and a corner radius, each
 * a dependency property that a template can bind to; the class itself only stores these values.
 */
using System.Linq.Expressions;
using Expression = System.Linq.Expressions.Expression;
using System.Windows;
using System.Windows.Controls;
using Converters;
using Velbebex.MVVM.Extensions;
using Velbebex.Resources;

namespace GarraRio.Wpf.Controls.Buttons
{
    internal sealed class HintedButton : SelectedButton
    {

        #region IsHinted
        public static readonly DependencyProperty IsHintedProperty =
            Expression.Parameter(typeof(HintedButton), "i").GetMethodFromGetExpression((HintedButton i) => i.IsHinted).Register(typeof(bool));

        public bool IsHinted
        {
            get => (bool)GetValue(IsHintedProperty);
            set => SetValue(IsHintedProperty, value);
        }
        #endregion IsHinted

        #region TextPadding
        /// <summary>
        /// The default 3 is an int literal, which matches the registered int type as WPF requires
        /// for default values.
        /// </summary>
        public static readonly DependencyProperty TextPaddingProperty =
            Expression.Parameter(typeof(HintedButton), "i").GetMethodFromGetExpression((HintedButton i) => i.TextPadding).Register(typeof(int), new PropertyMetadata(3));

        public int TextPadding
        {
            get => (int)GetValue(TextPaddingProperty);
            set => SetValue(TextPaddingProperty, value);
        }
        #endregion TextPadding

        #region CornerRadius
        /// <summary>
        /// The single-value CornerRadius constructor applies CornerRadii.CornerRadiusNormal to all
        /// four corners, so every corner starts equally rounded.
        /// </summary>
        public static readonly DependencyProperty CornerRadiusProperty =
            Expression.Parameter(typeof(HintedButton), "i").GetMethodFromGetExpression((HintedButton i) => i.CornerRadius).Register(typeof(CornerRadius), new UIPropertyMetadata(new CornerRadius(CornerRadii.CornerRadiusNormal)));

        public CornerRadius CornerRadius
        {
            get => (CornerRadius)GetValue(CornerRadiusProperty);
            set => SetValue(CornerRadiusProperty, value);
        }
        #endregion CornerRadius
    }
}
