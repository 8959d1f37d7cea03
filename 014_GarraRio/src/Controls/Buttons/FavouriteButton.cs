/*
 * Defines a toggle button that carries styling data for a favourite mark: resource id strings for
 * its checked and unchecked icons, an inversion flag, and the image's size and margin. Each value
 * is a dependency property, registered once per type through a helper given a getter lambda, with
 * a typed default in its metadata, and exposed through a plain CLR wrapper. The class adds no
 * behaviour of its own, so whatever template or style reads these properties decides what is
 * drawn.
 */
using System.Linq.Expressions;
using Expression = System.Linq.Expressions.Expression;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using Velbebex.MVVM.Extensions;

namespace GarraRio.Wpf.Controls.Buttons
{
    internal sealed class FavouriteButton : ToggleButton
    {
        #region Check Mark
        /// <summary>
        /// Static and readonly, so registration runs once when the type initialises; the string in
        /// PropertyMetadata is the default id until a style, binding or local value supplies
        /// another.
        /// </summary>
        public static readonly DependencyProperty CheckedIconResourceIdProperty =
            Expression.Parameter(typeof(FavouriteButton), "i").GetMethodFromGetExpression((FavouriteButton i) => i.CheckedIconResourceId).Register(typeof(string), new PropertyMetadata("PIF_SignalGenerator_Favorite_P"));

        /// <summary>
        /// The wrapper only forwards to GetValue and SetValue; bindings and styles set the
        /// dependency property directly, so any logic added here would be skipped.
        /// </summary>
        public string CheckedIconResourceId
        {
            get => (string)GetValue(CheckedIconResourceIdProperty);
            set => SetValue(CheckedIconResourceIdProperty, value);
        }
        #endregion Check Mark

        #region UnCheck Mark
        public static readonly DependencyProperty UnCheckedIconResourceIdProperty =
            Expression.Parameter(typeof(FavouriteButton), "i").GetMethodFromGetExpression((FavouriteButton i) => i.UnCheckedIconResourceId).Register(typeof(string), new PropertyMetadata("PIF_SignalGenerator_Favorite_P"));

        public string UnCheckedIconResourceId
        {
            get => (string)GetValue(UnCheckedIconResourceIdProperty);
            set => SetValue(UnCheckedIconResourceIdProperty, value);
        }
        #endregion UnCheck Mark
        
        #region IsInverted
        public static readonly DependencyProperty IsInvertedProperty = 
            Expression.Parameter(typeof(FavouriteButton), "i").GetMethodFromGetExpression((FavouriteButton i) => i.IsInverted).Register(typeof(bool), new PropertyMetadata(false));

        public bool IsInverted
        {
            get => (bool)GetValue(IsInvertedProperty);
            set => SetValue(IsInvertedProperty, value);
        }
        
        #endregion

        #region ImageWidth
        /// <summary>
        /// The default is written as 12d because WPF rejects a default whose type differs from the
        /// registered double, and a plain 12 would box as an int.
        /// </summary>
        public static readonly DependencyProperty ImageWidthProperty =
            Expression.Parameter(typeof(FavouriteButton), "i").GetMethodFromGetExpression((FavouriteButton i) => i.ImageWidth).Register(typeof(double), new FrameworkPropertyMetadata(12d)); // default to something

        public double ImageWidth
        {
            get => (double)GetValue(ImageWidthProperty);
            set => SetValue(ImageWidthProperty, value);
        }
        #endregion

        #region ImageHeight
        public static readonly DependencyProperty ImageHeightProperty =
            Expression.Parameter(typeof(FavouriteButton), "i").GetMethodFromGetExpression((FavouriteButton i) => i.ImageHeight).Register(typeof(double), new FrameworkPropertyMetadata(12d)); // default to something

        public double ImageHeight
        {
            get => (double)GetValue(ImageHeightProperty);
            set => SetValue(ImageHeightProperty, value);
        }
        #endregion

        #region ImageMargin
        public static readonly DependencyProperty ImageMarginProperty =
            Expression.Parameter(typeof(FavouriteButton), "i").GetMethodFromGetExpression((FavouriteButton i) => i.ImageMargin).Register(typeof(Thickness), new FrameworkPropertyMetadata(new Thickness(2, 2, 2, 2)));

        public Thickness ImageMargin
        {
            get => (Thickness)GetValue(ImageMarginProperty);
            set => SetValue(ImageMarginProperty, value);
        }
        #endregion
    }
}
